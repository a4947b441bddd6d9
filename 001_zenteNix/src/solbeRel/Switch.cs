/*
 * Subclass of the Xamarin.Forms Switch with no added members, usable as its own type.
 */
namespace solbeRel
{
    public class Switch : Xamarin.Forms.Switch
    {
    }
}
