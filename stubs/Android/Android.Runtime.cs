// Stand-in for Mono.Android's Android.Runtime: what the head's Resource designer file names.
using System;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The ids are constants compiled into the designer file; there are no library ids to update.
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
