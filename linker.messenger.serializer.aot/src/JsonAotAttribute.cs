/*
 * Declares a data-free marker attribute that can only be placed on classes.
 */
using System;

namespace linker.messenger.serializer.aot
{
    /// <summary>
    /// 要求进行json序列化的类，添加此特性，将不会在编译后被裁剪掉
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JsonAotAttribute:Attribute
    {
        /// <summary>
        /// Takes no arguments, so the attribute is applied as plain [JsonAot].
        /// </summary>
        public JsonAotAttribute() { }
    }
}
