namespace Tormelia.Droid.Extended
{
    using System.Threading.Tasks;

    using Android.App;
    using Android.Content;

    /// <summary>
    /// Lets code outside an activity (navigation) start another screen and await its result.
    /// </summary>
    public interface IActivityStartForResult
    {
        Task<(Result resultCode, Intent data)> StartActivityForResultAsync(Intent intent, int requestCode);
    }
}
