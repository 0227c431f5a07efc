/*
 * Gives the REST base address, using the PRODUCER_ACCESS_API environment variable when it is set
 * and the built-in endpoint otherwise.
 */
namespace ProducerAccessApp.Core.RestApi
{
    public class RestApiConfig : IRestApiConfig
    {
        private const string _apiEndPoint = "https://www.producer-portal.example/ProducerAccessApi/api";

        public string ApiBase => System.Environment.GetEnvironmentVariable("PRODUCER_ACCESS_API") ?? _apiEndPoint;
    }
}
