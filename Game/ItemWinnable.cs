/*
 * Serializable description of a prize: its type, sprite, subtitle, count and a probability weight.
 * WinItem pays out money prizes.
 */
using UnityEngine;
using Valbezo;

[System.Serializable]
public class ItemWinnable
{
	[SerializeField]
	private ItemWinnableType type;
	
	[SerializeField]
	private string _spriteName;
	
	[SerializeField]
	private string _subTitle;
	
	/// <summary>
	/// Count granted; for money it is the amount added to the money item.
	/// </summary>
	[SerializeField]
	private int _nombre = 1;
	
	[SerializeField]
	private int _probability = 1;
	
	private string _collectionName = string.Empty;
	
	public enum ItemWinnableType
    {
		E_NONE,
        E_CONSUM_CARD,
        E_MONEY
	};
	
	/// <summary>
	/// Field initialisers still run, so items built with this constructor have probability 1.
	/// </summary>
	public ItemWinnable(string sprite, string subTitle, int nb, ItemWinnableType itemType)
	{
		_subTitle = subTitle;
		_spriteName = sprite;
		type = itemType;
		_nombre = nb;
	}
	
	public ItemWinnable(string sprite, string subTitle, int nb, int proba, ItemWinnableType itemType)
	{
		_subTitle = subTitle;
		_spriteName = sprite;
		type = itemType;
		_nombre = nb;
		_probability = proba;
	}

	public string SpriteName
	{
		get { return _spriteName; }
	}

	public string SubTitle
	{ 
		get { return _subTitle; }
	}
	
	public int Probability 
	{ 
		get { return _probability; } 
	}


	public int Nombre 
    { 
		get { return _nombre; } 
	}
	
	public ItemWinnableType Type
	{ 
		get { return type; } 
	}
	
	public string CollectionName
    { 
		get { return _collectionName; } 
	}
	
	public void WinItem()
    {
		// Only E_MONEY pays out here; consumable card and E_NONE items have no effect in this
		// method.
		if(Type == ItemWinnableType.E_CONSUM_CARD)
		{
		}
		else if(Type == ItemWinnableType.E_MONEY)
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(_nombre);
		}
	}
}
