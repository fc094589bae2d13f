/*
 * Builds and holds the game's shop catalogue from an XML document: game items, item entries,
 * in-app entries, packs, promos, tags, dependencies, money names and extra localization strings. A
 * lazily created singleton sets up a VersionedFileManager and gives it two callbacks. One checks a
 * downloaded text by loading it into a temporary Shop; the other reloads the live shop from the
 * managed file. Loading runs in a fixed order: game items first, so that entries, packs and
 * dependencies can resolve them, then the entry sections in document order. Concrete entries are
 * rebuilt on each load, but callers receive ShopEntryProxy objects that are relinked to the new
 * entries, so references they hold stay usable across reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbezo.Utils;
using Valbezo.Game;

namespace Valbezo
{
    /// <summary>
    /// Represents the internal structure of a shop.
    /// It can be populated thanks to an xml file.
    /// </summary>
    public class Shop
    {
        /// <summary>
        /// Static, so it is shared by the singleton and by any temporary Shop built for validation.
        /// Init assigns it.
        /// </summary>
        private static VersionedFileManager _versionedFileManager = null;

        private static Shop _instance = null;

        /// <summary>
        /// The first access builds and initialises the singleton. Every access, including the
        /// first, also asks the file manager to refresh and check for a download, so reading
        /// Instance does work each time.
        /// </summary>
        public static Shop Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Shop();
                    _instance.Init();
                }

                if (_versionedFileManager != null)
                {
                    _versionedFileManager.RefreshFileAndCheckForDownload();
                }

                return _instance;
            }
        }





        /// <summary>
        /// Money names in the order they appear in the moneyName attribute. Index 0 is the primary
        /// money that MoneyName returns, and _moneyIndicesByName maps each name back to its
        /// position.
        /// </summary>
        private List<string> _moneyNames = new List<string>();
        private Dictionary<string, int> _moneyIndicesByName = new Dictionary<string, int>();

        /// <summary>
        /// Rebuilt on every load. Proxies handed out to callers live in _shopEntryProxies and
        /// outlast reloads.
        /// </summary>
        private Dictionary<string, ConcreteShopEntry> _shopEntries = new Dictionary<string, ConcreteShopEntry>();
        private Dictionary<string, ShopEntryProxy> _shopEntryProxies = new Dictionary<string, ShopEntryProxy>();
        /// <summary>
        /// Never cleared by LoadShop. A game item therefore keeps the same GameItem object across
        /// reloads, and ParseGameItems only adds names it has not seen before.
        /// </summary>
        private Dictionary<string, GameItem> _gameItems = new Dictionary<string, GameItem>();

        private Shop() {}

        #region shop loading
        /// <summary>
        /// Read from the build configuration on each access; used only when Init creates the file
        /// manager.
        /// </summary>
        private static string ShopDistantServer { get { return BuildConfigVariables.Instance["valbezo.shop.distant.base.url"]; } }
		public event Action<int> moneyHasChangedEvent;
        
        private XMLElement ParseShop(string shopContentAsString)
        {
            XMLParser parser = new XMLParser(shopContentAsString);
            XMLElement shop = parser.Parse();
            return shop;
        }

        /// <summary>
        /// There are different places when we need to load the shop : at initialization
        /// and when the shop file is updated.
        /// </summary>
        private bool LoadShop(string shopContentAsString)
        {
            // Proxies are unlinked before the concrete entries are cleared, and they are relinked
            // at the end once the new entries exist.
            foreach (KeyValuePair<string, ShopEntryProxy> forEachItem in _shopEntryProxies)
            {
                forEachItem.Value.BreakLink();
            }

            _shopEntries.Clear();

            _moneyNames.Clear();
            _moneyIndicesByName.Clear();

            bool isLocalShop = true;

            // A null argument means reading the managed file. Only such loads pull in additional
            // localization at the end; text passed in directly, as during download validation,
            // does not.
            if (null == shopContentAsString)
            {
                isLocalShop = false;
                shopContentAsString = _versionedFileManager.GetVersionedFileContent();
            }

            if (null == shopContentAsString)
            {
                ValbezoDebug.LogError("[Shop] No xml file!");
                return false;
            }

            // The text is parsed twice, giving separate trees for the game-item pass and the entry
            // pass.
            XMLElement rootElement = ParseShop(shopContentAsString);
            XMLElement rootElementForItems = ParseShop(shopContentAsString);

            if (null == rootElement || null == rootElement)
            {
                ValbezoDebug.LogError("[Shop] Unable to parse the xml file!");
                return false;
            }
            string moneyNamesString;
            // The moneyName attribute is required; without it the load fails before any item is
            // parsed.
            if (!XMLHelper.StringAttribute(rootElement, "moneyName", out moneyNamesString))
            {
                ValbezoDebug.LogError("[Shop] Unable to fetch the \"moneyName\" attribute in the \"Shop\" element!");
                return false;
            }

            // We parse the different money names we have (form only one at the moment)
            foreach (string moneyName in moneyNamesString.Split(','))
            {
                // For example, "gold,gems" gives gold index 0 and gems index 1. Names are not
                // trimmed, and a repeated name makes Dictionary.Add throw.
                _moneyNames.Add(moneyName);
                _moneyIndicesByName.Add(moneyName, _moneyNames.Count - 1);
            }

            ////////////////////////////////////////////////////////////////////////////
            // ITEMS MUST BE PARSED FIRST, TO AVOID ERROR ON DEPENDENCIES AT LOADING    // 
            ////////////////////////////////////////////////////////////////////////////
            foreach (IXMLNode itemNode in rootElementForItems.Children)
            {
                if (itemNode.type != XMLNodeType.Element)
                {
                    continue;
                }

                // First pass: only Items is handled here, creating GameItem objects that later
                // sections look up by name.
                if (itemNode.value.Equals("Items"))
                {
                    XMLElement itemsElement = (XMLElement)itemNode;
                    this.ParseGameItems(itemsElement);

                }
            }
            //////////////////////////////////////////////////// 

            // Now we go through elements of the root element, identifying every shop element
            // and creating the associated object for it
            List<string> toBeRemoved = new List<string>(); // we remove the items here to avoid deleting them when parsing packs
            // Second pass, in document order. Packs price themselves from item entries already in
            // _shopEntries, and promos only reach entries that already exist, so Items and InApps
            // are expected to come before Packs and Promos.
            foreach (IXMLNode itemNode in rootElement.Children)
            {
                if (itemNode.type != XMLNodeType.Element)
                {
                    continue;
                }

                if (itemNode.value.Equals("Items"))
                {
                    XMLElement itemsElement = (XMLElement)itemNode;
                    this.ParseItems(itemsElement, ref toBeRemoved);

                }
                else if (itemNode.value.Equals("InApps"))
                {
                    XMLElement inAppsElement = (XMLElement)itemNode;
                    this.ParseInApps(inAppsElement);
                }
                else if (itemNode.value.Equals("Packs"))
                {
                    XMLElement packsElement = (XMLElement)itemNode;
                    this.ParsePacks(packsElement);
                }
                else if (itemNode.value.Equals("Promos"))
                {
                    XMLElement promosElement = (XMLElement)itemNode;
                    this.ParsePromos(promosElement);
                }
            }

            // Items marked canBeBoughtAlone="false" are removed only after packs have read their
            // prices. Their GameItem stays in _gameItems, so packs still contain them.
            foreach (string name in toBeRemoved)
            {
                _shopEntries.Remove(name);
            }

            if (!isLocalShop)
            {
                LoadAdditionalLocalization(rootElement);
            }

            // Items are read from _gameItems, which carries over between loads; a fresh temporary
            // shop fails here if the downloaded file defines none.
            if (0 == _gameItems.Count)
            {
                ValbezoDebug.LogError("[Shop] Unable to find \"Items\" element within \"Shop\" element!");
                return false;
            }

            foreach (ShopEntry shopEntry in _shopEntries.Values)
            {
                if (shopEntry.CheckDependencyIntegrity())
                {
                    ValbezoDebug.LogError("[Shop] At least one of the dependencies within the shop entry \"" + shopEntry.Name + "\" is not valid. Removing it.");
                }
            }

            // Each existing proxy is pointed at the new concrete entry with the same name. A proxy
            // whose name has disappeared stays unlinked after BreakLink and only a warning is
            // logged.
            foreach (KeyValuePair<string, ShopEntryProxy> forEachItem in _shopEntryProxies)
            {
                ShopEntryProxy proxyEntry = forEachItem.Value;
                if ( !_shopEntries.ContainsKey(proxyEntry.Name) )
                {
                    ValbezoDebug.LogWarning("[Shop] A shop entry has been removed while reloading " + proxyEntry.Name);
                    continue;
                }

                proxyEntry.UpdateShopEntry(_shopEntries[proxyEntry.Name]);
            }
            
            return true;

        }
        
        /// <summary>
        /// Parses the "<Items>" element of the shop xml file.
        /// </summary>
        private void ParseGameItems(XMLElement itemsElement)
        {
            // We go through all the <Item> elements within the Items element
            // We create the base game item
            foreach (IXMLNode itemNode in itemsElement.Children)
            {
                // Only <Item> children are considered; any other node is skipped silently.
                if (itemNode.type != XMLNodeType.Element || !itemNode.value.Equals("Item"))
                {
                    continue;
                }
                
                XMLElement element;
                if (!XMLHelper.ElementFromNode(itemNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast itemNode to XElement.");
                    continue;
                }
                
                
                string name;
                if (!XMLHelper.StringAttribute(element, "name", out name))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the name attribute of an item.");
                    continue;
                }
                
                
                bool isConsumable = true;
                // A missing consumable attribute falls back to true.
                if (!XMLHelper.BooleanAttribute(element, "consumable", out isConsumable, true))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to parse the consumable attribute from the item named " + name + ". Defaulting to true.");
                }

                GameItem newItem = null;
                // A name that already exists keeps its GameItem and its dependencies. Only new
                // names are created and given their <Dependency> children.
                if ( !_gameItems.ContainsKey(name) )
                {
                    newItem = new GameItem(name, isConsumable);
                    LoadDependencies( element, newItem );
                    _gameItems.Add( name, newItem );
                }
            }


        }


        /// <summary>
        /// Parses the "<Items>" element of the shop xml file.
        /// </summary>
        private void ParseItems(XMLElement itemsElement, ref List<string> toBeRemoved)
        {
            // We go through all the <Item> elements within the Items element
            // We create the base game items
            foreach (IXMLNode itemNode in itemsElement.Children)
            {
                if (itemNode.type != XMLNodeType.Element || !itemNode.value.Equals("Item"))
                {
                    continue;
                }

                XMLElement element;
                if (!XMLHelper.ElementFromNode(itemNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast itemNode to XElement.");
                    continue;
                }


                string name;
                if (!XMLHelper.StringAttribute(element, "name", out name))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the name attribute of an item.");
                    continue;
                }

                string price;
                // A missing price falls back to "0", which is then parsed like any other price
                // string.
                if (!XMLHelper.StringAttribute(element, "price", out price, "0"))
                {
                    ValbezoDebug.LogError("[Shop] Unable to retrieve or parse the price from the item named " + name + "... Probably an error. Defaulting to 0.");
                }


                bool canBeBoughtAlone = true;
                if ( !XMLHelper.BooleanAttribute(element, "canBeBoughtAlone", out canBeBoughtAlone, true) )
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to parse the canBeBoughtAlone attribute from the item named " + name + ". Defaulting to true.");
                }

                // Each item entry wraps a list holding just its own game item. GetGameItem gives
                // null if the first pass skipped this name.
                GameItemList gil = new GameItemList();
                gil.AddGameItem(GetGameItem(name));

                ShopEntry newShopEntry = new ConcreteShopEntry( name, gil );
                newShopEntry.Price = VirtualPrice.Parse( price, newShopEntry.Name );

                LoadDependencies( element, newShopEntry );
                LoadTags(element, newShopEntry);

                AddToTheShop(newShopEntry);
                // Marked rather than skipped, so packs parsed later can still read this item's
                // price.
                if (!canBeBoughtAlone)
                {
                    toBeRemoved.Add(newShopEntry.Name);
                }
            }


        }

        /// <summary>
        /// Parses the "<InApps>" element of the shop xml file.
        /// </summary>
        private void ParseInApps(XMLElement inAppsElement)
        {
            // We go through all the <InApp> elements within the InApps element
            // We create the inApps
            foreach (IXMLNode inAppNode in inAppsElement.Children)
            {
                if (inAppNode.type != XMLNodeType.Element || !inAppNode.value.Equals("InApp"))
                {
                    continue;
                }

                XMLElement element;
                if (!XMLHelper.ElementFromNode(inAppNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast inAppNode to XElement.");
                    continue;
                }

                string name;
                if (!XMLHelper.StringAttribute(element, "name", out name))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the name attribute of an InApp.");
                    continue;
                }



                // Items are loaded with in-app rules: no price reduction for owned items, and
                // gameplay dependencies ignored by default. The price is an InAppPrice named after
                // the entry, so the Price setter will refuse a virtual price later on.
                ShopEntry newShopEntry = new ConcreteShopEntry(name, LoadItems(element, true));
                newShopEntry.Price = new InAppPrice(newShopEntry.Name);

                LoadDependencies( element, newShopEntry );
                LoadTags(element, newShopEntry);

                AddToTheShop(newShopEntry);
            }
        }

        /// <summary>
        /// Parses the "<Packs>" element of the shop xml file.
        /// </summary>
        private void ParsePacks(XMLElement packsElement)
        {
            // We go through all the <Pack> elements within the Packs element
            // We create them... !
            foreach (IXMLNode packNode in packsElement.Children)
            {
                if (packNode.type != XMLNodeType.Element || !packNode.value.Equals("Pack"))
                {
                    continue;
                }

                XMLElement element;
                if (!XMLHelper.ElementFromNode(packNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast packNode to XElement.");
                    continue;
                }

                string name;
                if (!XMLHelper.StringAttribute(element, "name", out name))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the name attribute of a Pack.");
                    continue;
                }

                float priceRatio = 1f;
                // A missing priceRatio falls back to 1, which leaves the summed price unchanged.
                if (!XMLHelper.FloatAttribute(element, "priceRatio", out priceRatio, 1f, true))
                {
                    ValbezoDebug.LogError("[Shop] Unable to retrieve the priceRatio from the pack named " + name + "... Probably an error. Defaulting to 1.");
                }



                GameItemList gameItemList = LoadItems(element, false);
                VirtualPrice price = new VirtualPrice(name);

                // calculate the price of the pack from its items so that we can reapply the priceRatio later (cf. virtual price operator *)
                foreach (GameItem gameItem in gameItemList)
                {
                    // Adds each item entry's price times its quantity in the pack. Items priced 50
                    // and 30 with quantities 2 and 1 give 50*2 + 30*1 = 130 before the ratio.
                    // Items with no item entry yet add nothing. Reading the price through
                    // GetShopItem also registers a proxy for that item.
                    ConcreteShopEntry concreteEntry = null;
                    _shopEntries.TryGetValue(gameItem.Name, out concreteEntry);
                    if (concreteEntry != null && concreteEntry.IsShopItem)
                    {
                        price += (GetShopItem(gameItem.Name).Price as VirtualPrice) * (float)gameItemList[gameItem].Quantity;
                    }
                }

                ShopEntry newShopEntry = new ConcreteShopEntry( name, gameItemList );
                // Must come before Price, because the Price setter applies the ratio when the
                // price is assigned. With 130 and a ratio of 0.8, the stored price is that
                // VirtualPrice multiplied by 0.8.
                newShopEntry.PriceRatio = priceRatio;
                newShopEntry.Price = price;
                LoadDependencies( element, newShopEntry );
                LoadTags(element, newShopEntry);
                AddToTheShop(newShopEntry);
            }
        }

        /// <summary>
        /// Parses the "<Promos>" element of the shop xml file.
        /// </summary>
        private void ParsePromos(XMLElement promosElement)
        {
            // We go through all the <Promo> elements within the Promos element
            // We create them... !
            foreach (IXMLNode promoNode in promosElement.Children)
            {
                if (promoNode.type != XMLNodeType.Element || !promoNode.value.Equals("Promo"))
                {
                    continue;
                }

                XMLElement element;
                if (!XMLHelper.ElementFromNode(promoNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast promoNode to XElement.");
                    continue;
                }

                string type;
                if (!XMLHelper.StringAttribute(element, "type", out type))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the type attribute of a Promo.");
                    continue;
                }
                
                string date;
                if (!XMLHelper.StringAttribute(element, "date", out date))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the date attribute of a Promo.");
                    continue;
                }

                string ids;
                if (!XMLHelper.StringAttribute(element, "ids", out ids))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the ids attribute of a Promo.");
                    continue;
                }
				
				// ids is a comma-separated list of entry names, and names not in the shop are
				// skipped. Each id gets its own promo object. A later promo of the same kind for
				// the same id replaces the earlier one, and a promo that is neither a quantity
				// promo nor a price promo is dropped.
				string[] idsSplit = ids.Split(',');
				foreach ( string id in idsSplit  ) {
					if ( _shopEntries.ContainsKey(id) ) {
						ShopEntry entry = _shopEntries[id];
						IPromo promo = PromoFactory.CreatePromo(type, date, id);
						
						if (promo as QuantityPromo != null) {
							entry.QuantityPromo = promo as QuantityPromo;
						}
						else if (promo as PricePromo != null) {
							entry.PricePromo = promo as PricePromo;
						}
					}
		        }
            }
        }

        /// <summary>
        /// Return all the allowed dependencies that belongs to the shop entry.
        /// </summary>
        private void LoadDependencies( XMLElement shopBuyableWithMoneyElement, DependentElement dependent )
        {
            // Only direct <Dependency> children of the element count; nested ones are handled by
            // the "or" recursion.
            foreach (Dependency d in CreateAllChildDependencies(shopBuyableWithMoneyElement))
            {
                dependent.AddDependency(d);
            }
        }
        
        /// <summary>
        /// Create all dependencies of parent element
        /// </summary>
        private Dependency[] CreateAllChildDependencies(XMLElement father)
        {
            List<Dependency> dependencies = new List<Dependency>();
            foreach (IXMLNode dependencyNode in father.Children)
            {
                // The Parent check keeps only direct children of father.
                if (dependencyNode.type != XMLNodeType.Element || !dependencyNode.value.Equals("Dependency") || dependencyNode.Parent != father)
                {
                    continue;
                }

                XMLElement dependency;
                if (!XMLHelper.ElementFromNode(dependencyNode, out dependency))
                {
                    ValbezoDebug.LogWarning("[Shop] Unexpected NodeType for dependency : " + dependencyNode.type);
                    continue;
                }

                string name;

                // One <Dependency> element can carry several of these attributes, and it yields
                // one dependency for each attribute present, in this order.
                if (XMLHelper.StringAttribute(dependency, "gameplay", out name))
                {
                    dependencies.Add(DependencyFactory.CreateGameplayDependency(name));

                }
                if (XMLHelper.StringAttribute(dependency, "item", out name))
                {
                    dependencies.Add(DependencyFactory.CreateItemDependency(name));
                }

                if (XMLHelper.StringAttribute(dependency, "noItem", out name))
                {
                    dependencies.Add(DependencyFactory.CreateNoItemDependency(name));
                }

                // Only the presence of adds matters; its value is read but not used.
                if ( XMLHelper.StringAttribute(dependency, "adds", out name) )
                {
                    dependencies.Add(DependencyFactory.CreateAddsDependency());
                }

                if (XMLHelper.StringAttribute(dependency, "or", out name))
                {
                    // The element's own <Dependency> children become the alternatives. The flag is
                    // true only when the attribute value is exactly "gameplay".
                    dependencies.Add(DependencyFactory.CreateOrDependency(name == "gameplay", CreateAllChildDependencies(dependency)));
                }
            }

            return dependencies.ToArray();
        }

        /// <summary>
        /// Loads tags as subelements of the given element.
        /// </summary>
        private void LoadTags( XMLElement rootElement, ShopEntry shopElement )
        {
            // tags
            foreach ( IXMLNode tagNode in rootElement.Children )
            {
                if (tagNode.type != XMLNodeType.Element || !tagNode.value.Equals("Tag"))
                {
                    continue;
                }

                XMLElement tag;
                if ( !XMLHelper.ElementFromNode(tagNode, out tag) ) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast tagNode to XElement.");
                    continue;
                }


                string tagValue = null;
                // The tag's text must be its first child. An empty <Tag/>, or one whose first
                // child is not text, is logged and skipped.
                if (tag.Children.Count > 0)
                {
                    IXMLNode value = tag.Children[0];
                    if (value.type == XMLNodeType.Text) // should always be true
                    {
                        tagValue = value.value;
                    }
                }

                if (tagValue != null)
                {
                    shopElement.AddTag(tagValue);
                }
                else
                {
                    ValbezoDebug.LogError("[Shop] Invalid tag for shop entry: " + shopElement.Name);
                }
            }
        }

        /// <summary>
        /// Generates a game item list from the corresponding element
        /// For packs and in-apps
        /// The specification differs if the item list belongs to an in-app or a pack.
        /// </summary>
        private GameItemList LoadItems(XMLElement packElement, bool inApp )
        {
            GameItemList gil = new GameItemList();

            foreach (IXMLNode itemNode in packElement.Children)
            {
                if (itemNode.type != XMLNodeType.Element || !itemNode.value.Equals("Item"))
                {
                    continue;
                }

                XMLElement element;
                if (!XMLHelper.ElementFromNode(itemNode, out element)) // safe cast
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to cast itemNode to XElement in Pack or In-app.");
                    continue;
                }


                string name;
                if (!XMLHelper.StringAttribute(element, "name", out name))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the name attribute of an item in Pack or In-app.");
                    continue;
                }

                int number = 1;
                // A missing number falls back to 1.
                if (!XMLHelper.IntegerAttribute(element, "number", out number, 1, true))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to retrieve the number from the item named " + name + " in a Pack or In-app... Probably error. Defaulting to 1.");
                }

                bool reducePriceIfAlreadyBought = true;
                // The default is true for packs and false for in-apps. An explicit true on an
                // in-app is warned about here and then forced to false on the next step.
                if (! XMLHelper.BooleanAttribute(element, "reducePriceIfAlreadyBought", out reducePriceIfAlreadyBought, !inApp))
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to parse the reducePriceIfAlreadyBought attribute from the item named " + name + " in Pack or In-App. Defaulting to " + !inApp + ".");
                }
                else if ( inApp && reducePriceIfAlreadyBought )
                {
                    ValbezoDebug.LogWarning("[Shop] attempt to reduce price if already bought in an in-app. This will be ignored.");
                }

                reducePriceIfAlreadyBought = reducePriceIfAlreadyBought && !inApp; // If this is an in-app, we may not want to allow reducing price.

                bool takePromoIntoAccount;
                if ( ! XMLHelper.BooleanAttribute(element, "takePromoIntoAccount", out takePromoIntoAccount, true) )
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to parse the takePromoIntoAccount attribute from the item named " + name + " in Pack or In-App. Defaulting to true.");
                }

                bool ignoreGameplayDependencies = false;
                // The default is true for in-apps and false for packs.
                if ( ! XMLHelper.BooleanAttribute(element, "ignoreGameplayDependencies", out ignoreGameplayDependencies, inApp) )
                {
                    ValbezoDebug.LogWarning("[Shop] Unable to parse the ignoreGameplayDependencies attribute from the item named " + name + " in Pack. Defaulting to " + inApp + ".");
                }

                GameItem gameItem = GetGameItem(name);

                // Unknown item names are skipped with a warning, so the returned list can be
                // empty.
                if (gameItem != null)
                {
                    gil.AddGameItem(gameItem, ignoreGameplayDependencies, number, takePromoIntoAccount);
                }
                else
                {
                    ValbezoDebug.LogWarning("[Shop] requested items " + name + " in pack does not exists");
                }
            }

            return gil;
        }
        
        /// <summary>
        /// Add a shop element to our shop list.
        /// </summary>
        private void AddToTheShop(ShopEntry newShopElement)
        {
            // The first entry with a given name wins. Names are shared across Items, InApps and
            // Packs, so a pack named like an item is dropped.
            if (_shopEntries.ContainsKey(newShopElement.Name))
            {
                ValbezoDebug.LogError("[Shop] There is already a buyable with the name " + newShopElement.Name + "... Ignoring this one!");
                return;
            }
            if (!(newShopElement is ConcreteShopEntry))
            {
                ValbezoDebug.LogError("[Shop] Error when trying to add a new shop entry to the shop entry list, instrospection didn't reflect logic, the entry should be concrete");
            }
            _shopEntries.Add(newShopElement.Name, newShopElement as ConcreteShopEntry);
        }

        /// <summary>
        /// There are different way to add entries in the loc manager.
        /// The shop add entries from its shop localization element.
        /// </summary>
        private void LoadAdditionalLocalization(XMLElement rootElement)
        {
            XMLElement shopLocalization = null;
            // If several AdditionalLocalization children exist, the last one wins; the same holds
            // for the language element below.
            foreach (IXMLNode element in rootElement.Children)
            {
                if (element.value.Equals("AdditionalLocalization"))
                {
                    shopLocalization = element as XMLElement;
                }
            }
            if (null == shopLocalization)
            {
                ValbezoDebug.Log("[Shop] no additional localization.");
                return;
            }

            string currentLanguageSuffix = ValbezoLocManager.GetCurrentLanguageSuffix();
            XMLElement languageElement = null;
            foreach (IXMLNode element in shopLocalization.Children)
            {
                if (element.value.Equals(currentLanguageSuffix))
                {
                    languageElement = element as XMLElement;
                }
            }

            if (null == languageElement)
            {
                ValbezoDebug.Log("[Shop] no additional localization with the locale " + currentLanguageSuffix + ".");
                return;
            }

            // Each element child is one entry: its element name is the key and its first
            // attribute's value is the text, whatever that attribute is called. For example,
            // <Title label="Buy"/> adds Title with the text Buy.
            foreach (IXMLNode entryNode in languageElement.Children)
            {
                if (entryNode.type == XMLNodeType.Element)
                {
                    string id = entryNode.value;
                    if (entryNode.Attributes.Count > 0)
                    {
                        XMLAttribute nameAttribute = entryNode.Attributes[0];
                        ValbezoLocManager.AddEntry(id, nameAttribute.value);
                    }
                }
            }
        }

        /// <summary>
        /// Refresh the loc of the shop.
        /// This method is called after a download at the initialization of the shop.
        /// </summary>
        private void RefreshAdditionalLanguage()
        {
            // Re-reads the current managed file so strings for the newly chosen language are
            // added. Init subscribes this to the loc manager's preloading language-change event.
            string shopContentAsString = _versionedFileManager.GetVersionedFileContent();
            XMLElement rootElement = ParseShop(shopContentAsString);
            if (null == rootElement)
            {
                ValbezoDebug.LogError("[Shop] Unable to parse the xml file when refreshing the language!");
                return;
            }
            LoadAdditionalLocalization(rootElement);
        }

        #endregion





        #region public interface

        public string GetMoneyName(int moneyIndex)
        {
            // An index past the end is logged and falls back to the first money name.
            if (moneyIndex >= _moneyNames.Count)
            {
                ValbezoDebug.LogError("[Shop] not enough money Names!");
                return _moneyNames[0];
            }
            return _moneyNames[moneyIndex];
        }

        [Obsolete]
        public int CurrentMoney
        {
            get
            {
                int currentMoney;
                if (UserSettings.Instance.GetStoredValue(EEnvDict.Shop, MoneyName, out currentMoney))
                {
                    return currentMoney;
                }
                return 0;
            }
        }

        public int GetMoneyIndex(string moneyName)
        {
            // Unknown names map to 0, the same index as the primary money.
            if (ContainsMoney(moneyName))
            {
                return _moneyIndicesByName[moneyName];
            }
            return 0;
        }

        public int GetCurrentMoney(int moneyIndex)
        {
            int currentMoney;
            // Money with no stored value reads as 0.
            bool storedValueExists = UserSettings.Instance.GetStoredValue(EEnvDict.Shop, GetMoneyName(moneyIndex), out currentMoney);
            if (storedValueExists)
            {
                return currentMoney;
            }
            return 0;
        }

        /// <summary>
        /// The shop manages the management of several money right now.
        /// </summary>
        public string MoneyName
        {
            get
            {
                return _moneyNames[0];
            }
        }

        public int CurrencyCount
        {
            get
            {
                return _moneyNames.Count;
            }
        }

        public bool ContainsMoney(string moneyName)
        {
            return _moneyIndicesByName.ContainsKey(moneyName);
        }

        /// <summary>
        /// Raises the money has changed event with the specified money.
        /// </summary>
        private void RaiseMoneyHasChangedEvent(GameItem moneyItem, int oldCount, int newMoney)
        {
            // The item and old count are not passed on; subscribers get only the new count, not
            // which money changed.
            if (moneyHasChangedEvent != null)
            {
                moneyHasChangedEvent(newMoney);
            }
        }

        private ShopEntryProxy CreateProxyForEntry(ConcreteShopEntry entry)
        {
            // Returns null if a proxy already exists, so callers check _shopEntryProxies first, as
            // GetShopEntry does.
            if (_shopEntryProxies.ContainsKey(entry.Name))
            {
                ValbezoDebug.LogError("[Shop] : trying create a new proxy for the same entry");
                return null;
            }
            // The proxy wraps the entry found under that name in _shopEntries and is linked before
            // it is cached.
            ShopEntryProxy proxy = new ShopEntryProxy(_shopEntries[entry.Name]);
            proxy.InitLink();
            _shopEntryProxies.Add(entry.Name, proxy);
            return proxy;
        }

        /// <summary>
        /// Returns a shop element from its name. Can be item or pack, not inapp
        /// </summary>
        public ShopEntry GetShopEntryBuyableWithVirtualMoney(string name)
        {

            // Packs are looked up first; in-app entries are never returned.
            return GetShopPack(name) ?? GetShopItem(name);
        }

        public ShopEntry GetShopPack(string name)
        {
            ShopEntry entry = GetShopEntry(name);
            if (null != entry && entry.IsShopPack)
            {
                return entry;
            }
            return null;
        }

        public ShopEntry GetShopItem(string name)
        {
            ShopEntry entry = GetShopEntry(name);
            if (null != entry && entry.IsShopItem)
            {
                return entry;
            }
            return null;
        }

        public ShopEntry GetShopInApp(string name)
        {
            ShopEntry entry = GetShopEntry(name);
            if (null != entry && entry.IsShopInApp)
            {
                return entry;
            }
            return null;
        }

        public ShopEntry GetShopEntry(string name)
        {
            ShopEntry result = null;
            // A cached proxy is returned first, even one left unlinked by a reload. Otherwise a
            // proxy is created and cached on first request, and unknown names give null.
            if (_shopEntryProxies.ContainsKey(name))
            {
                result = _shopEntryProxies[name];
                
            }else if (_shopEntries.ContainsKey(name)){
                
                result = CreateProxyForEntry(_shopEntries[name]);
            }
            return result;
        }

        /// <summary>
        /// Restores the non-consumable items owned by the player.
        /// </summary>
        public void RestoreNonConsumable()
        {
            PrivateShopInternalFacade.Instance.RestoreItems();
        }

        public void RestoreNonConsumable( string inAppName )
        {
            ShopEntry entry = GetShopInApp(inAppName);
            if ( entry == null )
            {
                ValbezoDebug.LogError( "[Shop] There is no in-app with name " + inAppName + " in the shop." );
                return;
            }
			
            // Restore only acts on entries whose items are all non-consumable.
            entry.Restore();
        }

        public bool InAppsCanBeRestored
        {
            get
            {
                return PrivateShopInternalFacade.Instance.InAppsCanBeRestored;
            }
        }

        public GameItem GetGameItem( string name )
        {
            if (_gameItems.ContainsKey(name))
            {
                return _gameItems[name];
            }

            return null;
        }

        public System.Collections.Generic.ICollection<string> ShopEntryNames { get { return _shopEntries.Keys; } }

        public IEnumerable<ShopEntry> GetShopEntriesWithTag(string tag)
        {
            HashSet<ShopEntry> result = new HashSet<ShopEntry>();
            // Existing proxies are checked first. Matching concrete entries without a proxy then
            // get one created, so every result is a proxy and the call registers proxies for all
            // matches.
            var shopEntryProxiesByTag = from proxy in _shopEntryProxies.Values
                        where proxy.HasTag(tag) select proxy;
				
            Dictionary<string, ShopEntryProxy> proxiesByTag = new Dictionary<string, ShopEntryProxy>();
            foreach (ShopEntryProxy proxy in shopEntryProxiesByTag)
            {
                result.Add(proxy);
                proxiesByTag.Add(proxy.Name, proxy);
            }

            var shopEntriesByTag = from pair in _shopEntries
                where !proxiesByTag.ContainsKey(pair.Key) && pair.Value.HasTag(tag)
                select pair;
            foreach (KeyValuePair<string, ConcreteShopEntry> pair in shopEntriesByTag)
            {
                result.Add(CreateProxyForEntry(pair.Value));
            }
            
            return result;
        }


        #endregion

        #region public methods

        public bool Init()
        {
            string imageFlavor = string.Empty;
            // The flavor is set only for the premium and Verizon variants and stays empty
            // otherwise.
            if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
            {
                string variantName = BuildConfigVariables.Instance["valbezo.application.type"];
                if (variantName.Equals("premium") || variantName.Equals("Verizon"))
                {
                    imageFlavor = variantName;
                }
            }
            // IsDownloadedShopOk validates downloaded text and ReInit reloads this shop in place.
            _versionedFileManager = new VersionedFileManager(IsDownloadedShopOk, ReInit, ShopDistantServer, "Shop", imageFlavor);
			
            if (!LoadShop( null ))
            {
                return false;
            }

            // Every money name must also be a game item, and this requires LoadShop to have
            // created them. Count changes are relayed as moneyHasChangedEvent.
            foreach (string moneyName in _moneyNames) {
				GetGameItem(moneyName).OwnedCountHasChanged += new GameItem.OwnedCountHasChangedEvent(RaiseMoneyHasChangedEvent);
			}

            ValbezoLocManager.EventLanguageHasChangedForPreloading += RefreshAdditionalLanguage;

            // The overall result is the in-app facade's initialisation result.
            return PrivateShopInternalFacade.Instance.Init();
        }

        /// <summary>
        /// Is it a file that can be used for the shop ?
        /// </summary>
        private bool IsDownloadedShopOk(string downloadedShop)
        {
            Shop tempShop = new Shop();

            // we need the new file to be loaded within the correct shop, in order to use the DependecyFactory, which takes into account the shop being loaded.
            // we make the temp shop instance the static instance holder
            Shop oldShop = _instance;
            _instance = tempShop;

            // The text is passed in directly, so the temporary shop neither reads the managed file
            // nor loads localization. Only the boolean result is kept and the temporary shop is
            // discarded.
            bool result = tempShop.LoadShop(downloadedShop);

            // we restore the original shop
            _instance = oldShop;
            
            return result;
        }

        /// <summary>
        /// If want to check if the file is changed
        /// </summary>
        private bool ReInit()
        {
            // Reloads from the managed file into this instance, so existing proxies are relinked
            // to the new entries.
            return LoadShop( null );
        }
        #endregion
    }
}
