namespace zenteNix.Droid {
    public partial class Resource {
        public partial class Drawable {
            
            // aapt resource value: 0x7f080001
            public const int notification_icon_red = 2131230721;
            
            // aapt resource value: 0x7f080002
            public const int notification_icon_white = 2131230722;
            
            private Drawable() {
            }
        }
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0001
            public const int Tabbar = 2131492865;
            
            // aapt resource value: 0x7f0c0002
            public const int Toolbar = 2131492866;
            
            private Layout() {
            }
        }
    }
}
