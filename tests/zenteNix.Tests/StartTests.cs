using System.IO;
using Xunit;

namespace zenteNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void J3_AcceptingTheTermsShowsSetup()
        {
            using var _App = new AppRun().Start();
            _App.Tap("Yes");
            _App.Tap("Validate");
            _App.Do("choose Yes");
            Assert.Contains("Setup", _App.Screen);
            Assert.Single(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
        }

        [Fact]
        public void J3_RefusingTheTermsDeletesTheDatabaseAndEndsTheRun()
        {
            using var _App = new AppRun().Start();
            Assert.Contains("Terms and conditions", _App.Screen);
            Assert.Single(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
            _App.Tap("Yes");
            _App.Tap("Validate");
            _App.Do("choose No");
            Assert.Contains("(the app has ended)", _App.Screen);
            Assert.Empty(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
        }
    }
}
