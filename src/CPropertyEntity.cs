using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RENVOTIX
{
    /// <summary>
    /// One entity: the object whose [CPropertyID] module fields are written and read.
    /// </summary>
    public class CPropertyEntity<T> where T : CPropertyModule, new()
    {
        /// <summary>
        /// The module kinds, in the order in which the creator types are handed to
        /// CreateModuleCreators; a data module comes last.
        /// </summary>
        private static readonly Type[] s_aModuleTypes =
        {
            typeof(CPropertyBasicTypeModule<>),
            typeof(CPropertyDictionaryModule<,>),
            typeof(CPropertyDKDictionaryModule<,,>),
            typeof(CPropertyHashSetModule<>),
            typeof(CPropertyListModule<>),
            typeof(CPropertyLinkedListModule<>),
        };

        public T Object { get; }

        public CPropertyEntity()
            : this(new T())
        {
        }

        public CPropertyEntity(T oObject)
        {
            Object = oObject;
        }

        public bool TryGetValue(T oObject, out CPropertyModule oModule)
        {
            oModule = ReferenceEquals(oObject, Object) ? Object : null;
            return oModule != null;
        }

        /// <summary>
        /// Gives a module of this entity's object its id and owner.
        /// </summary>
        internal TModule Bind<TModule>(ushort wModuleID, TModule oModule) where TModule : CPropertyModule
        {
            oModule.ID = wModuleID;
            oModule.DomainObject = Object;
            return oModule;
        }

        /// <summary>
        /// Makes one creator for each public field of T that holds a module and carries
        /// [CPropertyID]: aCreatorTypes are the generic creator definitions for a basic, dictionary,
        /// two-key dictionary, hash-set, list, linked-list and data module, in that order. Each is
        /// made with the module id and a getter of the field.
        /// </summary>
        internal static List<TCreator> CreateModuleCreators<TCreator>(params Type[] aCreatorTypes)
        {
            List<TCreator> oCreators = new List<TCreator>();
            ParameterExpression oObject = Expression.Parameter(typeof(T));
            foreach (FieldInfo oField in typeof(T).GetFields())
            {
                CPropertyIDAttribute oAttribute = oField.GetCustomAttribute<CPropertyIDAttribute>();
                if (oAttribute == null)
                    continue;

                Type oModuleType = oField.FieldType;
                int nKind = -1;
                for (Type oBase = oField.FieldType; oBase != null && nKind < 0; oBase = oBase.BaseType)
                {
                    if (oBase.IsGenericType && (nKind = Array.IndexOf(s_aModuleTypes, oBase.GetGenericTypeDefinition())) >= 0)
                        oModuleType = oBase;
                }

                bool bIsData = nKind < 0 && oModuleType.IsSubclassOf(typeof(CPropertyObjectModule)) && typeof(IOctData).IsAssignableFrom(oModuleType);
                if (nKind < 0 && !bIsData)
                {
                    DLog.ErrorFormat("{0}.{1} carries a property id but holds no property module", typeof(T).FullName, oField.Name);
                    continue;
                }

                Type[] aTypeArguments = new[] { typeof(T) }.Concat(bIsData ? new[] { oModuleType } : oModuleType.GetGenericArguments()).ToArray();
                Type oCreatorType = aCreatorTypes[bIsData ? s_aModuleTypes.Length : nKind].MakeGenericType(aTypeArguments);
                Delegate cbGetter = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(T), oModuleType), Expression.Field(oObject, oField), oObject).Compile();
                oCreators.Add((TCreator)Activator.CreateInstance(oCreatorType, oAttribute.PropertyID, cbGetter));
            }
            return oCreators;
        }
    }
}
