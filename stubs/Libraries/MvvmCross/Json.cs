// Replacement for MvvmCross 5's IMvxJsonConverter and its Json plugin, over Newtonsoft.Json (stand-in, see README).
using System;
using Newtonsoft.Json;

namespace MvvmCross.Platform.Platform
{
    public interface IMvxJsonConverter
    {
        T DeserializeObject<T>(string inputText);
        object DeserializeObject(Type type, string inputText);
        string SerializeObject(object toSerialise);
    }
}

namespace MvvmCross.Plugins.Json
{
    public class MvxJsonConverter : MvvmCross.Platform.Platform.IMvxJsonConverter
    {
        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);
        public object DeserializeObject(Type type, string inputText) => JsonConvert.DeserializeObject(inputText, type);
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);
    }
}
