/*
 * Every member left as it is fails with NotImplementedException on its first use instead of
 * returning a quiet default. A subclass must therefore override each member its callers reach,
 * including the ones that PropertyInfo's own shorter overloads pass down to.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace garsaNex.XamlCore.Experimental
{
    /// <summary>
    /// A PropertyInfo whose members all throw NotImplementedException: a base for property infos made
    /// at run time, which override what they support.
    /// </summary>
    public class NotImplementedPropertyInfo : PropertyInfo
    {
        public override PropertyAttributes Attributes { get { throw new NotImplementedException(); } }
        public override bool CanRead { get { throw new NotImplementedException(); } }
        public override bool CanWrite { get { throw new NotImplementedException(); } }
        public override Type DeclaringType { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Name throws too, so code that lists or logs property names fails on an instance whose
        /// subclass leaves it alone.
        /// </summary>
        public override string Name { get { throw new NotImplementedException(); } }
        public override Type PropertyType { get { throw new NotImplementedException(); } }
        public override Type ReflectedType { get { throw new NotImplementedException(); } }
        public override MethodInfo[] GetAccessors(bool nonPublic) { throw new NotImplementedException(); }
        public override object[] GetCustomAttributes(bool inherit) { throw new NotImplementedException(); }
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) { throw new NotImplementedException(); }
        /// <summary>
        /// PropertyInfo's GetGetMethod() overload passes false to this one, so overriding this
        /// covers both.
        /// </summary>
        public override MethodInfo GetGetMethod(bool nonPublic) { throw new NotImplementedException(); }
        public override ParameterInfo[] GetIndexParameters() { throw new NotImplementedException(); }
        public override MethodInfo GetSetMethod(bool nonPublic) { throw new NotImplementedException(); }
        /// <summary>
        /// PropertyInfo's shorter GetValue(obj) and GetValue(obj, index) overloads pass down to
        /// this one, so it is the override that enables reads.
        /// </summary>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) { throw new NotImplementedException(); }
        public override bool IsDefined(Type attributeType, bool inherit) { throw new NotImplementedException(); }
        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
