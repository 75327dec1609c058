// Stand-in for the Unity engine: the inspector attributes that src/ puts on its fields. They only
// label fields in Unity's editor, so here they do nothing.
using System;

namespace UnityEngine
{
    // DungeonTierEditor puts two headers on one field.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
