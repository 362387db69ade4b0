// Stand-in for the Rewired input library's attributes on action-id fields and on the generated
// constants of action and player ids (editor metadata only).
using System;

namespace Rewired
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdPropertyAttribute : Attribute { public ActionIdPropertyAttribute(Type type) { } }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfo : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfo : Attribute
    {
        public string friendlyName;
    }
}
