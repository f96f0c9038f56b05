/*
 * Gives run-time type descriptions a base over the abstract Type contract. Only
 * UnderlyingSystemType has a real answer; every other member throws NotImplementedException until
 * a subclass overrides it. Type's public properties and overloads, such as IsArray, GetProperty or
 * GetMethod, reach the protected Impl methods and abstract overloads here. A subclass therefore
 * decides what it supports by which of these it overrides.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace garsaNex.XamlCore.Experimental
{
    /// <summary>
    /// A Type whose members throw NotImplementedException: a base for types made at run time, which
    /// override what they support. It is its own underlying system type, so it compares and hashes as
    /// itself.
    /// </summary>
    public class NotImplementedType : Type
    {
        /// <summary>
        /// Type.Equals and GetHashCode go through this property, so returning another Type here
        /// would make an instance compare and hash as that type instead.
        /// </summary>
        public override Type UnderlyingSystemType { get { return this; } }
        public override Assembly Assembly { get { throw new NotImplementedException(); } }
        public override string AssemblyQualifiedName { get { throw new NotImplementedException(); } }
        public override Type BaseType { get { throw new NotImplementedException(); } }
        public override string FullName { get { throw new NotImplementedException(); } }
        public override Guid GUID { get { throw new NotImplementedException(); } }
        public override Module Module { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Name, FullName and Namespace all throw, so anything that reads the type's name fails
        /// unless a subclass overrides them.
        /// </summary>
        public override string Name { get { throw new NotImplementedException(); } }
        public override string Namespace { get { throw new NotImplementedException(); } }
        public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override object[] GetCustomAttributes(bool inherit) { throw new NotImplementedException(); }
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) { throw new NotImplementedException(); }
        public override Type GetElementType() { throw new NotImplementedException(); }
        public override EventInfo GetEvent(string name, BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override EventInfo[] GetEvents(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override FieldInfo GetField(string name, BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override FieldInfo[] GetFields(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override Type GetInterface(string name, bool ignoreCase) { throw new NotImplementedException(); }
        public override Type[] GetInterfaces() { throw new NotImplementedException(); }
        public override MemberInfo[] GetMembers(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override MethodInfo[] GetMethods(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override Type GetNestedType(string name, BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override Type[] GetNestedTypes(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr) { throw new NotImplementedException(); }
        /// <summary>
        /// Type's shorter InvokeMember overloads pass down to this one, so a subclass overrides
        /// only this to support late-bound calls.
        /// </summary>
        public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters) { throw new NotImplementedException(); }
        public override bool IsDefined(Type attributeType, bool inherit) { throw new NotImplementedException(); }
        /// <summary>
        /// Type.Attributes reads this. The flag queries built on it, such as IsPublic, IsClass,
        /// IsInterface and IsSealed, therefore throw too until it is overridden.
        /// </summary>
        protected override TypeAttributes GetAttributeFlagsImpl() { throw new NotImplementedException(); }
        protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) { throw new NotImplementedException(); }
        protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) { throw new NotImplementedException(); }
        /// <summary>
        /// Type's GetProperty overloads, by name alone or with parameter types, end here, so
        /// property lookups throw until a subclass overrides this.
        /// </summary>
        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers) { throw new NotImplementedException(); }
        protected override bool HasElementTypeImpl() { throw new NotImplementedException(); }
        /// <summary>
        /// IsArray, IsByRef, IsPointer, IsPrimitive, IsCOMObject and HasElementType read these Impl
        /// methods, so each of those checks throws on an instance that does not override its
        /// method.
        /// </summary>
        protected override bool IsArrayImpl() { throw new NotImplementedException(); }
        protected override bool IsByRefImpl() { throw new NotImplementedException(); }
        protected override bool IsCOMObjectImpl() { throw new NotImplementedException(); }
        protected override bool IsPointerImpl() { throw new NotImplementedException(); }
        protected override bool IsPrimitiveImpl() { throw new NotImplementedException(); }
    }
}
