// Resource ids of the files under Resources/, kept by hand as Xamarin.Android projects keep them.
namespace TelviVex.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int colorAccent = 0x7f050001;
        }

        public partial class Drawable
        {
            public const int ic_action_apple = 0x7f070001;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0001;
            public const int Toolbar = 0x7f0b0002;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f0d0001;
        }
    }
}
