namespace ProducerAccessApp.Core.Messages
{
    /// <summary>
    /// The platform's listener for StartBackgroundUploadMessage; Start() subscribes it.
    /// </summary>
    public interface IStartBackgroundUploadMessageReceiver
    {
        void Start();
    }
}
