/*
 * Matches types by simple name alone, so that the interface check in CustomerExperienceClient
 * treats types of the same name from a separately loaded assembly as equal.
 */
namespace CaldaVel.EnterpriseServices {
    using System;
    using System.Collections.Generic;

    internal sealed class TypeComparer : IEqualityComparer<Type> {
        static TypeComparer _default;

        TypeComparer() {
        }

        public bool Equals(Type x, Type y) {
            if(x == y) {
                return true;
            }
            if(x == null || y == null) {
                return false;
            }
            // Name leaves out the namespace, so A.Foo and B.Foo count as equal.
            return String.Compare(x.Name, y.Name) == 0;
        }

        public int GetHashCode(Type obj) {
            if(obj == null) {
                throw new ArgumentNullException();
            }
            // Hashes the same Name that Equals compares, so equal types share a hash.
            return obj.Name.GetHashCode();
        }

        public static TypeComparer Default {
            get {
                if(_default == null) {
                    _default = new TypeComparer();
                }
                return _default;
            }
        }
    } // TypeComparer
}
