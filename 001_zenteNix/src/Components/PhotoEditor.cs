using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using solbeRel.DependencyServices;
using Xamarin.Forms;

namespace zenteNix.Components
{
    /// <summary>
    /// Drawing surface over the photo at PhotoPath (or over a white sheet when there is none):
    /// the strokes drawn on it, in the view's coordinates, are burnt into the image by
    /// SetPhotoData. The photo is shown scaled to fit the view and centred.
    /// </summary>
    public class PhotoEditor : View
    {
        private const double StrokeWidth = 4;

        public static readonly BindableProperty PhotoPathProperty =
                BindableProperty.Create("PhotoPath", typeof(string), typeof(PhotoEditor), null, propertyChanged: (bindable, oldValue, newValue) => ((PhotoEditor)bindable).Clear());

        private readonly List<KeyValuePair<Color, Point[]>> _Strokes = new List<KeyValuePair<Color, Point[]>>();

        public string PhotoPath
        {
            set { SetValue(PhotoPathProperty, value); }
            get { return (string)GetValue(PhotoPathProperty); }
        }

        public Color StrokeColor { get; set; } = Color.Red;

        /// <summary>
        /// Called when a stroke starts.
        /// </summary>
        public Action AnimationStart { get; set; }

        /// <summary>
        /// The image made by SetPhotoData: JPEG over a photo, PNG over the white sheet.
        /// </summary>
        public byte[] PhotoData { get; private set; }

        internal bool IsEmpty => _Strokes.Count == 0;

        /// <summary>
        /// A stroke the user drew, in the view's coordinates, in the current StrokeColor; ignored
        /// while the editor is disabled.
        /// </summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            if (IsEnabled)
            {
                AnimationStart?.Invoke();
                _Strokes.Add(new KeyValuePair<Color, Point[]>(StrokeColor, points.ToArray()));
            }
        }

        public void Clear()
        {
            _Strokes.Clear();
        }

        public void SetPhotoData()
        {
            var fileIO = PlatformServices.Get<IDS_FileIO>();
            bool hasPhoto = PhotoPath != null && fileIO.FileExists(PhotoPath);
            using (var image = hasPhoto
                ? SixLabors.ImageSharp.Image.Load<Rgba32>(fileIO.ReadAllBytes(PhotoPath))
                : new SixLabors.ImageSharp.Image<Rgba32>(Width > 0 ? (int)Width : 600, Height > 0 ? (int)Height : 300, new Rgba32(255, 255, 255)))
            {
                // View units per image pixel; 1 while the view has no size.
                double scale = Width > 0 && Height > 0 ? Math.Min(Width / image.Width, Height / image.Height) : 1;
                double offsetX = Width > 0 ? (Width - image.Width * scale) / 2 : 0;
                double offsetY = Height > 0 ? (Height - image.Height * scale) / 2 : 0;
                int radius = Math.Max(1, (int)Math.Round(StrokeWidth / 2 / scale));
                foreach (var stroke in _Strokes)
                {
                    var color = new Rgba32((float)stroke.Key.R, (float)stroke.Key.G, (float)stroke.Key.B);
                    var points = stroke.Value.Select(point => new Point((point.X - offsetX) / scale, (point.Y - offsetY) / scale)).ToList();
                    for (int i = 0; i < points.Count; i++)
                    {
                        Point from = points[Math.Max(0, i - 1)];
                        Point to = points[i];
                        int steps = Math.Max(1, (int)Math.Ceiling(from.Distance(to)));
                        for (int step = 0; step <= steps; step++)
                        {
                            DrawDot(image, from.X + (to.X - from.X) * step / steps, from.Y + (to.Y - from.Y) * step / steps, radius, color);
                        }
                    }
                }
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, hasPhoto ? (IImageEncoder)new JpegEncoder() : new PngEncoder());
                    PhotoData = stream.ToArray();
                }
            }
        }

        private static void DrawDot(SixLabors.ImageSharp.Image<Rgba32> image, double x, double y, int radius, Rgba32 color)
        {
            int centerX = (int)Math.Round(x);
            int centerY = (int)Math.Round(y);
            for (int dy = -radius; dy <= radius; dy++)
            {
                for (int dx = -radius; dx <= radius; dx++)
                {
                    int px = centerX + dx;
                    int py = centerY + dy;
                    if (dx * dx + dy * dy <= radius * radius && px >= 0 && py >= 0 && px < image.Width && py < image.Height)
                    {
                        image[px, py] = color;
                    }
                }
            }
        }
    }
}
