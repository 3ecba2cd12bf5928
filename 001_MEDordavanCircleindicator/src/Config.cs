using Android.Runtime;

namespace ME.Dordavan.Circleindicator
{
    /// <summary>The indicator's look (dot size, margin, drawables, animators); no member of it is called from C#.</summary>
    [Register("me/dordavan/circleindicator/Config", DoNotGenerateAcw = true)]
    public class Config : Java.Lang.Object
    {
        protected Config(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
