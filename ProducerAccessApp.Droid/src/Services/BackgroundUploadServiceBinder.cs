/*
 * Binder returned by BackgroundUploadService.OnBind, which creates it once and reuses it, so a
 * bound caller can get the service instance back.
 */
using Android.OS;

namespace ProducerAccessApp.Droid.Services
{
    public class BackgroundUploadServiceBinder : Binder
    {
        BackgroundUploadService _service;

        public BackgroundUploadServiceBinder(BackgroundUploadService service)
        {
            _service = service;
        }

        public BackgroundUploadService GetBackgroundUploadService()
        {
            return _service;
        }
    }
}
