/*
 * Finds and builds the marshal for a value type. GetMarshal reads a static field of a nested
 * generic class, so _CreateMarshal runs at most once for each closed type, on first use, and its
 * result is kept from then on. _CreateMarshal tries these cases in order: the primitive table,
 * enums, key-value pairs, double-key values, data classes, collections it can construct, and last
 * an object marshal built from compiled accessors of public members. Each generic marshal is
 * closed over the value's types with MakeGenericType and made through Activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RENVOTIX
{
    /// <summary>
    /// Hands out one marshal per value type, made on the first request and kept.
    /// </summary>
    internal static class CPropertySerializerOctMarshalManager
    {
        /// <summary>
        /// The runtime runs this field's initializer once per closed T, which gives the caching
        /// without a lock or a dictionary.
        /// </summary>
        private static class CMarshal<T>
        {
            public static readonly IPropertyOctMarshal<T> Instance = (IPropertyOctMarshal<T>)_CreateMarshal(typeof(T));
        }

        /// <summary>
        /// Keyed by exact type, so a char or nullable value finds nothing here and falls through to
        /// the later cases.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> s_oPrimitives = new Dictionary<Type, Func<object>>
        {
            { typeof(bool), () => new CBoolOctMarshal() },
            { typeof(sbyte), () => new CInt8OctMarshal() },
            { typeof(byte), () => new CUInt8OctMarshal() },
            { typeof(short), () => new CInt16OctMarshal() },
            { typeof(ushort), () => new CUInt16OctMarshal() },
            { typeof(int), () => new CInt32OctMarshal() },
            { typeof(uint), () => new CUInt32OctMarshal() },
            { typeof(long), () => new CInt64OctMarshal() },
            { typeof(ulong), () => new CUInt64OctMarshal() },
            { typeof(float), () => new CFloatOctMarshal() },
            { typeof(double), () => new CDoubleOctMarshal() },
            { typeof(string), () => new CStringOctMarshal() },
        };

        public static IPropertyOctMarshal<T> GetMarshal<T>()
        {
            return CMarshal<T>.Instance;
        }

        private static object _CreateMarshal(Type oType)
        {
            if (s_oPrimitives.TryGetValue(oType, out Func<object> cbCreate))
                return cbCreate();

            // An enum is marshalled through its underlying type: an enum backed by byte gives
            // CPropertyEnumOctMarshal<TEnum, byte>.
            if (oType.IsEnum)
                return _Create(typeof(CPropertyEnumOctMarshal<,>), oType, Enum.GetUnderlyingType(oType));

            Type oDefinition = oType.IsGenericType ? oType.GetGenericTypeDefinition() : null;
            if (oDefinition == typeof(KeyValuePair<,>))
                return _Create(typeof(CPropertyKeyValuePairOctMarshal<,>), oType.GetGenericArguments());
            if (oDefinition == typeof(SDoubleKeyValue<,,>))
                return _Create(typeof(CPropertyDoubleKeyValueOctMarshal<,,>), oType.GetGenericArguments());
            // IsClass keeps a struct that implements the interface out of the data marshal; such a
            // struct goes on to the collection or object case.
            if (oType.IsClass && typeof(IPropertySerializerOctData).IsAssignableFrom(oType))
                return _Create(typeof(CPropertyDataOctMarshal<>), oType);

            // The element type comes from the first ICollection<> interface found, and a public
            // parameterless constructor is required: List<int> gives
            // CPropertyCollectionOctMarshal<List<int>, int>.
            Type oCollection = oType.GetInterfaces().FirstOrDefault(o => o.IsGenericType && o.GetGenericTypeDefinition() == typeof(ICollection<>));
            if (oCollection != null && oType.GetConstructor(Type.EmptyTypes) != null)
                return _Create(typeof(CPropertyCollectionOctMarshal<,>), oType, oCollection.GetGenericArguments()[0]);

            // The field array has static type Array, not object[], so it reaches the params
            // parameter as one argument, and the object marshal's constructor receives the whole
            // array.
            return _Create(typeof(CObjectOctMarshal<>), new[] { oType }, _CreateObjectFields(oType));
        }

        private static object _Create(Type oDefinition, params Type[] aTypeArguments)
        {
            return _Create(oDefinition, aTypeArguments, new object[0]);
        }

        private static object _Create(Type oDefinition, Type[] aTypeArguments, params object[] aArgs)
        {
            // Activator picks the constructor whose parameters match the run-time types of aArgs.
            return Activator.CreateInstance(oDefinition.MakeGenericType(aTypeArguments), aArgs);
        }

        /// <summary>
        /// One field per public instance member, in declaration order: a CStructField for a member
        /// that can be set, a CClassField for one that can only be read.
        /// </summary>
        private static Array _CreateObjectFields(Type oType)
        {
            List<object> oFields = new List<object>();
            ParameterExpression oObject = Expression.Parameter(oType);
            foreach (MemberInfo oMember in oType.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo oProperty = oMember as PropertyInfo;
                FieldInfo oField = oMember as FieldInfo;
                // Keeps fields and readable properties without index parameters; methods,
                // constructors, events and indexers are skipped.
                if ((oProperty == null || oProperty.GetMethod == null || oProperty.GetIndexParameters().Length > 0) && oField == null)
                    continue;

                Type oMemberType = oProperty != null ? oProperty.PropertyType : oField.FieldType;
                Delegate cbGetter = Expression.Lambda(Expression.MakeMemberAccess(oObject, oMember), oObject).Compile();
                // A property without a public setter, or a readonly field, gets a getter-only
                // CClassField.
                if (oProperty != null ? oProperty.SetMethod?.IsPublic != true : oField.IsInitOnly)
                {
                    oFields.Add(_Create(typeof(CClassField<,>), new[] { oType, oMemberType }, cbGetter));
                    continue;
                }

                ParameterExpression oValue = Expression.Parameter(oMemberType);
                Delegate cbSetter = Expression.Lambda(typeof(Action<,>).MakeGenericType(oType, oMemberType),
                    Expression.Assign(Expression.MakeMemberAccess(oObject, oMember), oValue), oObject, oValue).Compile();
                oFields.Add(_Create(typeof(CStructField<,>), new[] { oType, oMemberType }, cbGetter, cbSetter));
            }

            // The array's element type is IPropertyObjectField<oType> rather than object, so the
            // list cannot simply be cast and each element is copied in with SetValue.
            Array aFields = Array.CreateInstance(typeof(IPropertyObjectField<>).MakeGenericType(oType), oFields.Count);
            for (int n = 0; n < oFields.Count; ++n) aFields.SetValue(oFields[n], n);
            return aFields;
        }
    }
}
