namespace ProducerAccessApp.Core.RestApi
{
    /// <summary>
    /// Where the REST clients send their requests.
    /// </summary>
    public interface IRestApiConfig
    {
        string ApiBase { get; }
    }
}
