// Stand-in for Mono.Android's Android.OS.Bundle: the extras an intent carries.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }
    }
}
