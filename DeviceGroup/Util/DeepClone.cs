using Newtonsoft.Json;

namespace IXVEVO.SCCM.DeviceGroup.Util
{
    public static class DeepClone
    {
        /// <summary>
        /// A copy that shares no object with the source, made by a serializer round trip.
        /// </summary>
        public static T Copy<T>(T source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }
    }
}
