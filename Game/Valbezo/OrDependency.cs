/*
 * Combines several rules so that meeting any one of them satisfies the whole, in both real and
 * hypothetical checks. The integrity check needs every sub-rule to pass, and the gameplay flag can
 * be forced on at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
    public class OrDependency : Valbezo.Dependency
    {
        private bool _treatAsGameplayDependency;
        private List<Valbezo.Dependency> _subDependencies = new List<Valbezo.Dependency>();

        public List<Valbezo.Dependency> SubDependencies
        {
            get
            {
                // Returns a copy, so changes to the returned list do not affect this rule.
                return new List<Valbezo.Dependency>(_subDependencies);
            }
        }

        public OrDependency(bool gameplay, params Valbezo.Dependency[] dependencies)
        {
            _treatAsGameplayDependency = gameplay;
            _subDependencies.Clear();
            // If no dependencies are passed, the list is empty and Any returns false, so the rule
            // is never satisfied.
            _subDependencies.AddRange(dependencies);
        }

        public override bool IsDependencySatisfied()
        {
            // Any stops at the first sub-rule that holds, so later sub-rules are not evaluated.
            return _subDependencies.Any((Valbezo.Dependency dep) => dep.IsDependencySatisfied());
        }

        public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
        {
            return _subDependencies.Any((Valbezo.Dependency dep) => dep.IsDependencyVirtuallySatisfied(virtualSave));
        }

        public override bool CheckIntegrity()
        {
            return _subDependencies.All((Valbezo.Dependency dep) => dep.CheckIntegrity());
        }

        public override bool IsGameplayDependency
        {
            get
            {
                if (_treatAsGameplayDependency)
                {
                    return true;
                }
                // Without the forced flag, this is true only when every sub-rule is a gameplay
                // rule. An empty list also gives true.
                return _subDependencies.All((Valbezo.Dependency dep) => dep.IsGameplayDependency);
            }
        }
    }
}
