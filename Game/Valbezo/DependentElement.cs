/*
 * Base for shop elements that are guarded by a list of rules, all of which must hold. Rules can be
 * added, removed, searched and tested against the real save or a hypothetical one. An element with
 * no rules is always satisfied, and rules that fail their integrity check can be removed in one
 * pass.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valbezo
{
	public abstract class DependentElement
	{
		private List<Valbezo.Dependency> _dependencies;

        public DependentElement()
        {
            _dependencies = new List<Valbezo.Dependency>();
        }

        /// <summary>
        /// Stops at the first rule that fails, so later rules are not evaluated.
        /// </summary>
        public virtual bool DependenciesAreSatisfied()
        {
            foreach (Valbezo.Dependency dependency in _dependencies)
            {
                if (!dependency.IsDependencySatisfied())
                {
                    return false;
                }
            }
            return true;
        }

        public virtual bool CheckDependencyIntegrity()
        {
            // Removes every rule that fails its integrity check. It returns true when at least one
            // rule was removed, so true means problems were found.
            return (_dependencies.RemoveAll((Valbezo.Dependency dependency) => !dependency.CheckIntegrity()) != 0);
        }

        public System.Boolean AddDependency(Valbezo.Dependency dependency)
        {
            // A null, such as a failed factory parse, is refused and reported by returning false.
            if (dependency != null)
            {
                _dependencies.Add(dependency);
                return true;
            }
            return false;
        }

        public virtual void RemoveDependency(Valbezo.Dependency dependency)
        {
            // Only the first matching entry is removed if the same rule was added twice.
            _dependencies.Remove(dependency);
        }

        public virtual Valbezo.Dependency FindDependency(System.Predicate<Valbezo.Dependency> match)
        {
            return (_dependencies.Find(match));
        }

        public virtual bool DependenciesAreVirtuallySatisfied(Valbezo.VirtualShopSave save)
        {
            foreach (Valbezo.Dependency dependency in _dependencies)
            {
                if (!dependency.IsDependencyVirtuallySatisfied(save))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual ReadOnlyCollection<Valbezo.Dependency> Dependencies
        {
            get
            {
                // The wrapper is read-only but shares the live list, so rules added later show
                // through it.
                return new ReadOnlyCollection<Valbezo.Dependency>(_dependencies);
            }
        }
	}
}
