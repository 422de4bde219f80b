/*
 * Copies public properties by name from source to target through reflection. It skips properties
 * the target can't write, names the source lacks, and types that aren't assignable. For example, a
 * SearchUserInfo copied into a UserInfoModel fills every UserInfoModel property.
 */
namespace Solredex.CC.DigitalHelper
{
    /// <summary>
    /// 对象之间的属性复制
    /// </summary>
    public static class Generic
    {
        /// <summary>
        /// 把 source 中同名且类型相容的公共属性复制到 target
        /// </summary>
        public static object copyObject2Vo(object source, object target)
        {
            foreach (var property in target.GetType().GetProperties())
            {
                var sourceProperty = source.GetType().GetProperty(property.Name);
                if (property.CanWrite && sourceProperty != null &&
                    property.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                {
                    property.SetValue(target, sourceProperty.GetValue(source));
                }
            }
            return target;
        }
    }
}
