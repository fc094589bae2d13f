/*
 * Static entry points that build each kind of shop rule from item names, an expression text or
 * other rules.
 */
namespace Valbezo
{
	public class DependencyFactory
	{
        public static Valbezo.Dependency CreateItemDependency(string itemName)
        {
            return (new ItemDependency(itemName));
        }

        public static Valbezo.Dependency CreateNoItemDependency(string itemName)
        {
            return (new NoItemDependency(itemName));
        }

        /// <summary>
        /// The expression is validated with the same regex first. A malformed text is logged and
        /// returns null instead of a half-parsed GameplayDependency. DependentElement.AddDependency
        /// refuses null, so the result can be passed straight to it.
        /// </summary>
        public static Valbezo.Dependency CreateGameplayDependency(string unParsedDependency)
        {
            if (Valbezo.GameplayDependency.IsExpressionValid(unParsedDependency))
            {
                return (new GameplayDependency(unParsedDependency));
            }
            Valbezo.ValbezoDebug.LogError("[Shop] Malformed Gameplay dependency : " + unParsedDependency);
            return (null);
        }

        public static Valbezo.Dependency CreateAddsDependency()
        {
            return (new AddsDependency());
        }

        public static Valbezo.Dependency CreateOrDependency(bool gameplay, params Valbezo.Dependency[] dependencies)
        {
            return (new OrDependency(gameplay, dependencies));
        }
	}
}
