/*
 * Builds and draws on-screen item tooltip windows: one for a chosen item and, when a matching body
 * slot holds an item, a second for that equipped item. ShowItemInfo records where the item came
 * from, sets the unique and unidentified flags, and picks the comparison item. CreateItemInfo then
 * fills the shared header and details string lists and the window rectangles for each shown item.
 * OnGUI only paints those prepared lists during Repaint events, while toggleInfo has turned
 * drawing on. Initialize must run first, because it creates the lists, the localized strings and
 * the layout unit that the other methods rely on.
 */
using System.Collections.Generic;

using UnityEngine;

public class item_info : MonoBehaviour {

	#region Nested type: Key

	/// <summary>
	/// Holds the localized label texts, translated when an instance is created in Initialize; the
	/// four arrays stay null until Initialize fills them.
	/// </summary>
	private class Key {
		/// <summary>
		/// Indexed by the numeric value of each enum, so entry j holds the translation for the enum
		/// value cast from j.
		/// </summary>
		public string[] itemType;
		public string[] weaponType;
		public string[] socketType;
		public string[] socketItemType;

		public string selected = Localization.Translate("gui.itemInfo.selected");
		public string equiped = Localization.Translate("gui.itemInfo.equiped");
		public string gold = Localization.Translate("gui.itemInfo.gold");
		public string questItem = Localization.Translate("gui.itemInfo.questItem");
		public string notIdentified = Localization.Translate("gui.itemInfo.notIdentified");
		public string attacksPerSecond = Localization.Translate("gui.itemInfo.attacksPerSecond");
		public string damagePerSecond = Localization.Translate("gui.itemInfo.damagePerSecond");
		public string oneHandDamage = Localization.Translate("gui.itemInfo.oneHandDamage");
		public string twoHandDamage = Localization.Translate("gui.itemInfo.twoHandDamage");
		public string rangedDamage = Localization.Translate("gui.itemInfo.rangedDamage");
		public string attackRating = Localization.Translate("gui.itemInfo.attackRating");
		public string defense = Localization.Translate("gui.itemInfo.defense");
		public string blockChance = Localization.Translate("gui.itemInfo.blockChance");
		public string blockRate = Localization.Translate("gui.itemInfo.blockRate");
		public string potionCapacity = Localization.Translate("gui.itemInfo.potionCapacity");
		public string potionSip = Localization.Translate("gui.itemInfo.potionSip");
		public string potionRefill = Localization.Translate("gui.itemInfo.potionRefill");
		public string castForce = Localization.Translate("gui.itemInfo.castForce");
		public string castSpeed = Localization.Translate("gui.itemInfo.castSpeed");
		public string durability = Localization.Translate("gui.itemInfo.durability");
		public string indestructible = Localization.Translate("gui.itemInfo.indestructible");
		public string requiredShort = Localization.Translate("gui.itemInfo.requiredShort");
		public string strengthShort = Localization.Translate("gui.itemInfo.strengthShort");
		public string dexterityShort = Localization.Translate("gui.itemInfo.dexterityShort");
		public string vitalityShort = Localization.Translate("gui.itemInfo.vitalityShort");
		public string spiritualityShort = Localization.Translate("gui.itemInfo.spiritualityShort");
		public string minLevelShort = Localization.Translate("gui.itemInfo.minLevelShort");
		public string identifyGamblerInfo = Localization.Translate("gui.itemInfo.identifyGamblerInfo");
		public string identifyLootInfo = Localization.Translate("gui.itemInfo.identifyLootInfo");
		public string identifyInventoryInfo = Localization.Translate("gui.itemInfo.identifyInventoryInfo");
		public string itemPlaceInventory = Localization.Translate("gui.itemInfo.itemPlaceInventory");
		public string itemPlaceEquip = Localization.Translate("gui.itemInfo.itemPlaceEquip");
		public string itemPlaceStash = Localization.Translate("gui.itemInfo.itemPlaceStash");
		public string itemPlaceLoot = Localization.Translate("gui.itemInfo.itemPlaceLoot");
		public string itemPlaceMerchant = Localization.Translate("gui.itemInfo.itemPlaceMerchant");
		public string itemPlaceGambler = Localization.Translate("gui.itemInfo.itemPlaceGambler");
		public string socketItemText = Localization.Translate("gui.itemInfo.socketItem.text");
		public string reactOnHit = Localization.Translate("gui.itemInfo.reactOnHit");
		public string reactOnStrike = Localization.Translate("gui.itemInfo.reactOnStrike");
	}

	#endregion

	/// <summary>
	/// colorItemQuality is indexed by (int)eItemQuality, and colorDamageType by (int)eDamageType
	/// and by the fixed indices used in CreatePropertyInfoText.
	/// </summary>
	[HeaderAttribute("Colors")]
	public Color[] colorItemQuality;
	public Color colorAttribute;
	public Color colorReactionProp;
	/// <summary>
	/// Needs at least seven entries: the damage lines index it by eDamageType, and
	/// CreatePropertyInfoText reads indices 1, 2, 4, 5 and 6.
	/// </summary>
	public Color[] colorDamageType;
	public Color colorRequirement;
	public Color colorSet;
	public Color colorSetReaction;
	public Color colorSetItem;
	public Color colorSetItemEquiped;
	public Color colorText;

	[HeaderAttribute("Fontsize")]
	public float fontSizeText;
	/// <summary>
	/// Both font sizes are fractions of boxSide; OnGUI multiplies them by boxSide and truncates the
	/// result to whole pixels.
	/// </summary>
	public float fontSizeHeader;

	private Key keyword;
	/// <summary>
	/// Indexed by windowTypeIndex. Stash, loot, merchant and gambler use their numeric eItemFrom
	/// value as the index, so this order must line up with those enum values.
	/// </summary>
	private string[] windowHeader;

	private bool guiActive;
	/// <summary>
	/// At most two entries: index 0 is the item being inspected and index 1 the equipped comparison
	/// item; rectWindow, header and details are indexed the same way.
	/// </summary>
	private List<ItemClass> infoItem;
	private ItemClass compareItem;
	/// <summary>
	/// Layout unit in pixels, set once in Initialize from the screen height; every position, size
	/// and font size is a multiple of it.
	/// </summary>
	private float boxSide;
	private Rect[] rectWindow;
	private Rect rectUnidentified;
	/// <summary>
	/// Given in boxSide units and offset from the window's horizontal centre; OnGUI scales it into
	/// rectUnidentified.
	/// </summary>
	public Rect posUnidentified;
	private Rect rectUnidentifiedText;
	public Vector2 posUnidentifiedText;
	public Texture2D texUnidentified;

	/// <summary>
	/// Top-left corner of the comparison window: x 0 for inventory items, otherwise the right
	/// screen edge minus five boxSide.
	/// </summary>
	private Vector2 compareWindowOrigin;
	private int windowTypeIndex;

	/// <summary>
	/// Lines of text per window, rebuilt by CreateItemInfo and drawn by OnGUI one line per
	/// heightInfoLine step.
	/// </summary>
	private List<string>[] details;
	private List<string>[] header;

	private Texture2D texWallpaper;
	/// <summary>
	/// texInfoUnique backs window 0 for unique items, texInfo backs window 0 otherwise, and
	/// texCompare always backs window 1.
	/// </summary>
	public Texture2D texInfo, texInfoUnique, texCompare;

	public GUISkin guiSkinIblis;
	public Player_Control playerControl;
	private GUI_Inventory inventoryControl;
	private Game_Control gameControl;
	private item_control itemControl;

	private bool isGambler, isMerchant;
	private bool isUnique;
	/// <summary>
	/// Only one of the four unidentified flags is set per call, and only for unidentified magic,
	/// rare, set or unique items.
	/// </summary>
	private bool isUnidentifiedInventory;
	private bool isUnidentifiedGambler;
	private bool isUnidentifiedLoot;
	private bool isUnidentifiedStash;

	/// <summary>
	/// Vertical spacings in boxSide units: header start, header line step, details start and
	/// details line step.
	/// </summary>
	public float heightHeader;
	public float heightHeaderline;
	public float heightInfo;
	public float heightInfoLine;

	/// <summary>
	/// Must run before ShowItemInfo or OnGUI; it creates everything those methods index into.
	/// </summary>
	public void Initialize()
	{
		keyword=new Key();
		int l;
		// Each translation array has one entry per enum name, so index j matches the value (enum)j
		// only while the enum values run 0, 1, 2 and so on.
		l = System.Enum.GetNames(typeof(eItemType)).Length;
		keyword.itemType = new string[l];
		for(int j = 0;j < l;j++)
		{
			keyword.itemType[j]=Localization.Translate("enum.itemType."+((eItemType)j) );
		}

		l = System.Enum.GetNames(typeof(eWeaponType)).Length;
		keyword.weaponType = new string[l];
		for(int j = 0;j < l;j++)
		{
			keyword.weaponType[j]=Localization.Translate("enum.weaponType."+((eWeaponType)j) );
		}

		l = System.Enum.GetNames(typeof(eSocketType)).Length;
		keyword.socketType = new string[l];
		for(int j = 0;j < l;j++)
		{
			keyword.socketType[j]=Localization.Translate("enum.socket.type."+((eSocketType)j) );
		}
		l = System.Enum.GetNames(typeof(eSocketItemType)).Length;
		keyword.socketItemType = new string[l];
		for(int j = 0;j < l;j++)
		{
			keyword.socketItemType[j]=Localization.Translate("enum.socket.itemType."+((eSocketItemType)j) );
		}

		windowHeader = new string[]{
			keyword.itemPlaceInventory,
			keyword.itemPlaceEquip,
			keyword.itemPlaceStash,
			keyword.itemPlaceLoot,
			keyword.itemPlaceMerchant,
			keyword.itemPlaceGambler
		};

		// Two lists each: slot 0 for the inspected item and slot 1 for the comparison item.
		details = new List<string>[2];
		details[0] = new List<string>();
		details[1] = new List<string>();
		header = new List<string>[2];
		header[0] = new List<string>();
		header[1] = new List<string>();

		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		gameControl = InstanceFinder.Find<Game_Control>();
		itemControl = InstanceFinder.Find<item_control>();

		// Example: with a 1080-pixel screen and boxSideDiv 20 the unit is 54 pixels.
		boxSide = Screen.height / gameControl.boxSideDiv;

		rectWindow = new Rect[2];
		rectWindow[0] = new Rect();
		rectWindow[1] = new Rect();
		infoItem = new List<ItemClass>();
	}

	/// <summary>
	/// Draws only during Repaint events, so the labels take no input and the expensive text
	/// building happens in CreateItemInfo rather than every frame.
	/// </summary>
	private void OnGUI()
	{
		if(Event.current.type!=EventType.Repaint)
		{
			return;
		}

		if(guiActive)
		{
			GUI.skin = guiSkinIblis;
			GUI.depth = 4;

			// Each window is drawn inside its own group, so all label and texture positions below
			// are relative to rectWindow[i].
			for(int i = 0;i < infoItem.Count;i++)
			{
				GUI.BeginGroup(rectWindow[i]);

				if(i == 0)
				{
					if(isUnique)
					{
						texWallpaper = texInfoUnique;
					}
					else
					{
						texWallpaper = texInfo;
					}
				}
				else
				{
					texWallpaper = texCompare;
				}
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0,0,rectWindow[i].width,rectWindow[i].height),texWallpaper);

				// The window title uses the text size; the size is switched to the header size
				// right after the title is drawn.
				GUI.skin.customStyles[1].fontSize = (int)(boxSide*fontSizeText);

				if(i == 0)
				{
					GUI.Label(new Rect(0,0,rectWindow[i].width,boxSide*0.5f),windowHeader[windowTypeIndex],"header_center");
				}
				else
				{
					// The comparison window always comes from a body slot, so its title is always
					// the equipped label.
					GUI.Label(new Rect(0,0,rectWindow[i].width,boxSide*0.5f),windowHeader[1],"header_center");
				}

				GUI.skin.customStyles[1].fontSize = (int)(boxSide*fontSizeHeader);
				for(int m = 0;m < header[i].Count;m++)
				{
					// A zero-size rectangle at half the width centres each line on that point
					// through the centred style.
					GUI.Label(new Rect(rectWindow[i].width/2,heightHeader*boxSide+heightHeaderline*m*boxSide,0,0),header[i][m],"header_center");
				}

				GUI.skin.customStyles[7].fontSize = (int)(boxSide*fontSizeText);
				GUI.color=new Color(0.75f,0.65f,0.44f);
				for(int m = 0;m < details[i].Count;m++)
				{
					// Details start below all header lines. Example: boxSide 50, heightInfo 1,
					// heightHeaderline 0.5, two header lines, heightInfoLine 0.4, line m = 3 gives
					// y = 50 + 50 + 60 = 160.
					GUI.Label(new Rect(rectWindow[i].width/2,heightInfo*boxSide+header[i].Count*heightHeaderline*boxSide+m*boxSide*heightInfoLine,0,0),details[i][m],"bold_center");
				}

				// Only window 0 can show an identification message; stash items reuse the loot
				// message.
				string errorMsg = string.Empty;
				if(i == 0 && isUnidentifiedGambler)
				{
					errorMsg = keyword.identifyGamblerInfo;
				}
				else if(i == 0 && isUnidentifiedLoot)
				{
					errorMsg = keyword.identifyLootInfo;
				}
				else if(i == 0 && isUnidentifiedStash)
				{
					errorMsg = keyword.identifyLootInfo;
				}
				else if(i == 0 && isUnidentifiedInventory)
				{
					errorMsg = keyword.identifyInventoryInfo;
				}

				if(!string.IsNullOrEmpty(errorMsg))
				{
					rectUnidentifiedText = new Rect(rectWindow[i].width/2,posUnidentifiedText.y*boxSide,0,0);
					GUI.color = Color.gray;
					GUI.Label(rectUnidentifiedText,errorMsg,"bold_center");
					// The hint image appears only for unidentified inventory items and only when
					// hints are enabled in the game settings.
					if(i == 0 && isUnidentifiedInventory && gameControl.gameSettings.showHints)
					{
						rectUnidentified = new Rect(rectWindow[i].width/2+posUnidentified.xMin*boxSide,posUnidentified.yMin*boxSide,posUnidentified.width*boxSide,posUnidentified.height*boxSide);
						GUI.color = Color.white;
						GUI.DrawTexture(rectUnidentified,texUnidentified,ScaleMode.StretchToFill);
					}
				}

				GUI.EndGroup();

			}

		}
	}

	/// <summary>
	/// Maps the inspected item's type to a fixed body-slot index and returns the item equipped
	/// there, or null. Types without a case, such as gold or socket items, keep index -1 and get no
	/// comparison.
	/// </summary>
	private ItemClass checkCompareItem()
	{
		int itemIndex = -1;

		switch(infoItem[0].type)
		{
		case eItemType.amulet:
			itemIndex = 1;
			break;
		case eItemType.helm:
			itemIndex = 2;
			break;
		case eItemType.ranged:
			itemIndex = 4;
			break;
		case eItemType.melee:
			itemIndex = 5;
			break;
		case eItemType.armor:
			itemIndex = 6;
			break;
		case eItemType.shield:
			itemIndex = 7;
			break;
		case eItemType.relic:
			itemIndex = 0;
			break;
		case eItemType.ring:
			itemIndex = 9;
			break;
		case eItemType.potion:
			itemIndex = 3;
			break;
		case eItemType.boots:
			itemIndex = 10;
			break;
		case eItemType.gloves:
			itemIndex = 8;
			break;
		}

		// The bounds check keeps the -1 sentinel away from the body array.
		if(itemIndex >= 0 && itemIndex <= 11)
		{
			if(inventoryControl.body[itemIndex] != null)
			{
				return inventoryControl.body[itemIndex];
			}
		}

		return null;
	}

	/// <summary>
	/// Call order is ShowItemInfo to prepare text, then toggleInfo(true) to show it; this method
	/// does not set guiActive itself.
	/// </summary>
	public void ShowItemInfo(ItemClass newItem, eItemFrom itemFrom, bool compare = true)
	{
		// Player_Control is looked up again on each call because the barter factor and stats used
		// by CreateItemInfo come from it.
		playerControl = InstanceFinder.Find<Player_Control>();
		newItem.examined = true;
		isMerchant = false;
		isGambler = false;
		if(itemFrom == eItemFrom.merchant)
		{
			isMerchant = true;
		}
		else if(itemFrom == eItemFrom.gambler)
		{
			isGambler = true;
		}

		infoItem.Clear();
		infoItem.Add(newItem);
		compareItem = null;
		// Items shown from the body are not compared, since the matching slot would hold the same
		// item.
		if(itemFrom != eItemFrom.body)
		{
			compareItem = checkCompareItem();
		}

		if(compareItem != null)
		{
			// With compare false a comparison item may still be found, but only one window is
			// built and drawn.
			if(compare)
			{
				infoItem.Add(compareItem);
			}
		}

		isUnique = false;
		isUnidentifiedInventory = false;
		isUnidentifiedGambler = false;
		isUnidentifiedLoot = false;
		isUnidentifiedStash = false;

		if(newItem.quality == eItemQuality.unique)
		{
			isUnique = true;
		}

		// Normal-quality unidentified items set no flag, so they show no identification message,
		// and merchant items never get one.
		if(!newItem.identified)
		{
			if(newItem.quality == eItemQuality.magic || newItem.quality == eItemQuality.rare || newItem.quality == eItemQuality.set || newItem.quality == eItemQuality.unique)
			{
				switch(itemFrom)
				{
				case eItemFrom.gambler :
					isUnidentifiedGambler = true;
					break;
				case eItemFrom.inventory :
					isUnidentifiedInventory = true;
					break;
				case eItemFrom.loot :
					isUnidentifiedLoot = true;
					break;
				case eItemFrom.stash :
					isUnidentifiedStash = true;
					break;
				}
			}
		}

		// Body items only need the title index; compareWindowOrigin keeps its old value because a
		// body item never gets a second window.
		switch(itemFrom)
		{
		case eItemFrom.body :
			windowTypeIndex = 1;
			break;
		case eItemFrom.inventory :
			windowTypeIndex = 0;
			compareWindowOrigin = new Vector2(0,0);
			break;
		case eItemFrom.stash :
		case eItemFrom.loot :
		case eItemFrom.merchant :
		case eItemFrom.gambler :
			windowTypeIndex = (int)itemFrom;
			// Example: on a 1920-pixel screen with boxSide 54 the comparison window starts at x
			// 1650, flush with the right edge.
			compareWindowOrigin = new Vector2(Screen.width-5*boxSide,0);
			break;
		}

		CreateItemInfo();
	}

	public void toggleInfo(bool toggle)
	{
		guiActive = toggle;
	}

	/// <summary>
	/// Rebuilds header[i], details[i] and rectWindow[i] for each entry of infoItem; OnGUI only
	/// reads what this leaves behind.
	/// </summary>
	private void CreateItemInfo()
	{
		float min1 = 0;
		float min2 = 0;
		float max1 = 0;
		float max2 = 0;
		float tmpDam = 0;

		bool isDoubleItem = false;
		if(infoItem.Count > 1)
		{
			isDoubleItem = true;
		}

		// Index of the other window, used for comparison arrows: window 0 compares against 1 and
		// window 1 against 0.
		int originInfo = 1;

		for(int i = 0;i < infoItem.Count;i++)
		{
			if(i == 0)
			{
				originInfo = 1;
			}
			else
			{
				originInfo = 0;
			}

			header[i].Clear();

			// Set and unique items show only their name, in one line, in their quality colour.
			if(infoItem[i].quality == eItemQuality.set || infoItem[i].quality == eItemQuality.unique)
			{
				header[i].Add(infoItem[i].nameID);
				header[i][0]=string.Format(AddStringColor("{0}",colorItemQuality[(int)infoItem[i].quality]),header[i][0]);
			}
			else if(infoItem[i].identified)
			{
				// The name is wrapped so no line exceeds 13 characters where possible. Example:
				// prefix "Sharp", name "Long Sword", suffix "of Might" first gives 25 characters;
				// "Sharp Long Sword" is still 16, so the lines become "Sharp", then "Long Sword of
				// Might" (19), which splits again into "Long Sword" and "of Might".
				header[i].Add(infoItem[i].strPrefix+" "+infoItem[i].nameID+" "+infoItem[i].strSuffix);

				if(header[i][0].Length > 13)
				{
					header[i][0] = infoItem[i].strPrefix+" "+infoItem[i].nameID;

					if(header[i][0].Length > 13)
					{
						header[i][0] = infoItem[i].strPrefix;
						header[i].Add(infoItem[i].nameID+" "+infoItem[i].strSuffix);

						if(header[i][1].Length > 13)
						{
							header[i][1] = infoItem[i].nameID;
							header[i].Add(infoItem[i].strSuffix);
						}

					}
					else
					{
						header[i].Add(infoItem[i].strSuffix);
					}

				}

				// Colour tags are added only after wrapping, so they do not count toward the
				// 13-character limit.
				for(int j = 0;j < header[i].Count;j++)
				{
					header[i][j]=string.Format(AddStringColor("{0}",colorItemQuality[(int)infoItem[i].quality]),header[i][j]);
				}

			}
			else
			{

				// Unidentified magic, rare and normal items show only the base name, without
				// prefix or suffix.
				header[i].Add(infoItem[i].nameID);
				header[i][0]=string.Format(AddStringColor("{0}",colorItemQuality[(int)infoItem[i].quality]),header[i][0]);

			}

			details[i].Clear();
			// The leading empty entry acts as a spacer line below the header.
			details[i].Add(string.Empty);

			// Gold shows only its amount, taken from priceSell.
			if(infoItem[i].type == eItemType.gold)
			{
				details[i].Add(string.Format(AddStringColor("{0:n0} "+keyword.gold,colorAttribute),infoItem[i].priceSell));
			}
			else
			{
				// A non-null rune word adds its name in cyan above the type line.
				RuneWordClass rw = itemControl.CheckRuneWord(infoItem[i]);
				if(rw != null)
				{
					details[i].Add("<color=#00ffffff>'"+rw.nameID+"'</color>");
				}

				string detType = string.Empty;
				if(infoItem[i].type == eItemType.melee || infoItem[i].type == eItemType.ranged)
				{
					detType = string.Format("{0}",keyword.weaponType[(int)infoItem[i].wType]);
				}
				else if(infoItem[i].type == eItemType.socket)
				{
					// Runes get their transliteration in quotes before the socket type name.
					if(infoItem[i].socketType == eSocketType.rune)
					{
						detType = "'"+infoItem[i].transliteration+"' ";
					}
					detType=detType+keyword.socketType[(int)infoItem[i].socketType];
				}
				else
				{
					detType = string.Format("{0}",keyword.itemType[(int)infoItem[i].type]);
					if(infoItem[i].type == eItemType.relic)
					{
						if(infoItem[i].socketCount > 0)
						{
							detType=detType+" <color=#ff8800ff>[old]</color>";
						}
					}
				}
				// The socket count is appended to any type line, so a socketed relic shows both
				// the old marker and the count.
				if(infoItem[i].socketCount > 0)
				{
					detType=detType+" Θ "+infoItem[i].socketCount;
				}
				details[i].Add(detType);

				// Items with no sell price get a literal quest line instead of a price.
				if(infoItem[i].priceSell > 0)
				{
					int price = 0;

					// Price order: a merchant, and a gambler for identified items, shows the buy
					// price, a gambler shows the gambling price for unidentified items, and
					// otherwise the sell price or unidentified price is used. Items already
					// resold skip the barter multiplier.
					if(isMerchant || (isGambler && infoItem[i].identified))
					{
						price=infoItem[i].priceBuy;
					}
					else if(isGambler == true && infoItem[i].identified == false)
					{
						price=infoItem[i].priceGambler;
					}
					else if(infoItem[i].identified)
					{
						price=infoItem[i].priceSell;
					}
					else
					{
						price=infoItem[i].priceUnidentified;
					}
					if(!infoItem[i].resold)
					{
						// The barter factor is applied with truncation. Example: priceBuy 1000 and
						// barter 1.15 give (int)1150.0 = 1150; a result like 1149.9 would become
						// 1149.
						price=(int)(price*playerControl.barter);
					}
					details[i].Add(string.Format(AddStringColor("{0:n0} "+keyword.gold,colorAttribute),price));
				}
				else
				{
					details[i].Add("QuestItem");
				}

				// Unidentified items stop after this line; stats, requirements, properties and set
				// data are all skipped further down.
				if(!infoItem[i].identified)
				{
					details[i].Add(string.Format("<color=#e96d50ff>{0}</color>",keyword.notIdentified));
				}
				else
				{
					if(infoItem[i].type == eItemType.melee || infoItem[i].type == eItemType.ranged)
					{
						// Scepters and staves first show cast force, then an empty line before the
						// damage lines.
						if(infoItem[i].wType == eWeaponType.scepter || infoItem[i].wType == eWeaponType.staff)
						{
							details[i].Add(string.Format(AddStringColor(keyword.castForce,colorItemQuality[1]),infoItem[i].force));
							// Arrows appear only when both windows hold the same item type; green
							// means this item's value is higher than the other's and red lower,
							// and equal values get no arrow.
							if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
							{
								if(infoItem[i].force > infoItem[originInfo].force)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
								}
								else if(infoItem[i].force < infoItem[originInfo].force)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
								}
							}
							details[i].Add(string.Empty);
						}

						// Elemental minimums and maximums are added to the base damage, while
						// magic damage is one value added to both ends and poison is left out of
						// the range.
						min1 = infoItem[i].damMin+infoItem[i].fireDamage+infoItem[i].iceDamage+infoItem[i].lightningDamage+infoItem[i].magicDamage;
						max1 = infoItem[i].damMax+infoItem[i].fireDamageMax+infoItem[i].iceDamageMax+infoItem[i].lightningDamageMax+infoItem[i].magicDamage;

						if(isDoubleItem)
						{
							min2 = infoItem[originInfo].damMin+infoItem[originInfo].fireDamage+infoItem[originInfo].iceDamage+infoItem[originInfo].lightningDamage+infoItem[originInfo].magicDamage;
							max2 = infoItem[originInfo].damMax+infoItem[originInfo].fireDamageMax+infoItem[originInfo].iceDamageMax+infoItem[originInfo].lightningDamageMax+infoItem[originInfo].magicDamage;
						}

						float tmpFire = (infoItem[i].fireDamage+infoItem[i].fireDamageMax)/2f;
						float tmpIce = (infoItem[i].iceDamage+infoItem[i].iceDamageMax)/2f;
						float tmpLigi = (infoItem[i].lightningDamage+infoItem[i].lightningDamageMax)/2f;
						// Poison is divided by 6 and the other elements are averaged, so the
						// values below can be compared to pick the dominant damage type.
						float tmpPois = infoItem[i].poisonDamage/6f;

						// The dominant type needs a strictly greatest value; with no elemental
						// damage, or a tie for the greatest, it stays physical. Example: fire 4 to
						// 8 averages 6, ice 2 to 4 averages 3, poison 12 counts as 2, so fire
						// wins.
						eDamageType dt = eDamageType.physic;
						if(infoItem[i].fireDamageMax == 0f && infoItem[i].poisonDamage == 0f && infoItem[i].iceDamageMax == 0f && infoItem[i].lightningDamageMax == 0f && infoItem[i].magicDamage == 0f)
						{
							dt = eDamageType.physic;
						}
						else if(tmpFire > tmpPois && tmpFire > tmpIce && tmpFire > tmpLigi  && tmpFire > infoItem[i].magicDamage)
						{
							dt = eDamageType.fire;
						}
						else if(tmpPois > tmpFire && tmpPois > tmpIce && tmpPois > tmpLigi  && tmpPois > infoItem[i].magicDamage)
						{
							dt = eDamageType.poison;
						}
						else if(tmpIce > tmpFire && tmpIce > tmpPois && tmpIce > tmpLigi  && tmpIce > infoItem[i].magicDamage)
						{
							dt = eDamageType.ice;
						}
						else if(tmpLigi > tmpFire && tmpLigi > tmpPois && tmpLigi > tmpIce  && tmpLigi > infoItem[i].magicDamage)
						{
							dt = eDamageType.lightning;
						}
						else if(infoItem[i].magicDamage > tmpFire && infoItem[i].magicDamage > tmpPois && infoItem[i].magicDamage > tmpIce  && infoItem[i].magicDamage > tmpLigi)
						{
							dt = eDamageType.magic;
						}

						// attSpeed acts as seconds per attack. Example: damage 10 to 20 with
						// attSpeed 0.5 shows 20 to 40 damage per second and 2 attacks per second.
						details[i].Add(string.Format(AddStringColor(keyword.damagePerSecond,colorAttribute),(min1/infoItem[i].attSpeed+tmpDam),(max1/infoItem[i].attSpeed+tmpDam)));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							// Damage per second is compared by the midpoint of each range divided
							// by that item's attSpeed.
							if(((min1+max1)/2)/infoItem[i].attSpeed+tmpDam > ((min2+max2)/2)/infoItem[originInfo].attSpeed+tmpDam)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(((min1+max1)/2)/infoItem[i].attSpeed+tmpDam < ((min2+max2)/2)/infoItem[originInfo].attSpeed+tmpDam)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						// The damage range line takes the colour of the dominant damage type.
						if(infoItem[i].type == eItemType.melee)
						{
							if(infoItem[i].twoHand == false)
							{
								details[i].Add(string.Format(AddStringColor(keyword.oneHandDamage,colorDamageType[(int)dt]),min1, max1));
							}
							else
							{
								details[i].Add(string.Format(AddStringColor(keyword.twoHandDamage,colorDamageType[(int)dt]),min1, max1));
							}
						}
						else
						{
							details[i].Add(string.Format(AddStringColor(keyword.rangedDamage,colorDamageType[(int)dt]),min1, max1));
						}

						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if((min1+max1)/2 > (min2+max2)/2)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if((min1+max1)/2 < (min2+max2)/2)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						details[i].Add(string.Format(AddStringColor(keyword.attacksPerSecond,colorAttribute),1f/infoItem[i].attSpeed));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if(1f/infoItem[i].attSpeed > 1f/infoItem[originInfo].attSpeed)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(1f/infoItem[i].attSpeed < 1f/infoItem[originInfo].attSpeed)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						// Attack rating gets no comparison arrow.
						details[i].Add(string.Format(AddStringColor(keyword.attackRating,colorAttribute),infoItem[i].attackRating));
					}
					else if(infoItem[i].type == eItemType.armor || infoItem[i].type == eItemType.helm || infoItem[i].type == eItemType.shield || infoItem[i].type == eItemType.gloves || infoItem[i].type == eItemType.boots)
					{
						details[i].Add(string.Format(AddStringColor(keyword.defense,colorAttribute),infoItem[i].defense));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if(infoItem[i].defense > infoItem[originInfo].defense)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(infoItem[i].defense < infoItem[originInfo].defense)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						// Only shields show block chance and block rate.
						if(infoItem[i].type == eItemType.shield)
						{
							details[i].Add(string.Format(AddStringColor(keyword.blockChance,colorAttribute),infoItem[i].blockChance));
							if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
							{
								if(infoItem[i].blockChance > infoItem[originInfo].blockChance)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
								}
								else if(infoItem[i].blockChance < infoItem[originInfo].blockChance)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
								}
							}

							details[i].Add(string.Format(AddStringColor(keyword.blockRate,colorAttribute),infoItem[i].blockRate));
							// For block rate the arrows are reversed: a lower value than the other
							// item's is shown green.
							if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
							{
								if(infoItem[i].blockRate < infoItem[originInfo].blockRate)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
								}
								else if(infoItem[i].blockRate > infoItem[originInfo].blockRate)
								{
									details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
								}
							}
						}
					}
					else if(infoItem[i].type == eItemType.potion)
					{
						// Potions compare capacity, sip size and refill, each with higher shown
						// green.
						details[i].Add(string.Format(AddStringColor(keyword.potionCapacity,colorAttribute),infoItem[i].potionLifeMax));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if(infoItem[i].potionLifeMax > infoItem[originInfo].potionLifeMax)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(infoItem[i].potionLifeMax < infoItem[originInfo].potionLifeMax)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						details[i].Add(string.Format(AddStringColor(keyword.potionSip,colorAttribute),infoItem[i].potionPullSize));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if(infoItem[i].potionPullSize > infoItem[originInfo].potionPullSize)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(infoItem[i].potionPullSize < infoItem[originInfo].potionPullSize)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

						details[i].Add(string.Format(AddStringColor(keyword.potionRefill,colorAttribute),infoItem[i].potionLifeReg));
						if(isDoubleItem && infoItem[i].type == infoItem[originInfo].type)
						{
							if(infoItem[i].potionLifeReg > infoItem[originInfo].potionLifeReg)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=green>▲</color>";
							}
							else if(infoItem[i].potionLifeReg < infoItem[originInfo].potionLifeReg)
							{
								details[i][details[i].Count-1]=details[i][details[i].Count-1]+" <color=red>▼</color>";
							}
						}

					}
				}
				if(infoItem[i].identified)
				{

					// Items with a maximum durability of 0.9 or less show no durability line.
					if(infoItem[i].maxDurability > 0.9f)
					{
						details[i].Add(string.Format(AddStringColor(keyword.durability,colorAttribute),infoItem[i].durability,infoItem[i].maxDurability));
					}

					// Each requirement with a value above zero is appended; values the player does
					// not meet use colorRequirement, met ones use colorAttribute.
					string reqTxt = keyword.requiredShort;

					if(infoItem[i].reqStrength > 0)
					{
						reqTxt=reqTxt+" "+keyword.strengthShort;
						if(playerControl.str < infoItem[i].reqStrength)
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorRequirement),infoItem[i].reqStrength);
						}
						else
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorAttribute),infoItem[i].reqStrength);
						}
					}
					if(infoItem[i].reqDexterity > 0)
					{
						reqTxt=reqTxt+" "+keyword.dexterityShort;
						if(playerControl.dex < infoItem[i].reqDexterity)
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorRequirement),infoItem[i].reqDexterity);
						}
						else
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorAttribute),infoItem[i].reqDexterity);
						}
					}
					if(infoItem[i].reqVitality > 0)
					{
						reqTxt=reqTxt+" "+keyword.vitalityShort;
						if(playerControl.vit < infoItem[i].reqVitality)
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorRequirement),infoItem[i].reqVitality);
						}
						else
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorAttribute),infoItem[i].reqVitality);
						}
					}
					if(infoItem[i].reqSpirituality > 0)
					{
						reqTxt=reqTxt+" "+keyword.spiritualityShort;
						if(playerControl.spi < infoItem[i].reqSpirituality)
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorRequirement),infoItem[i].reqSpirituality);
						}
						else
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorAttribute),infoItem[i].reqSpirituality);
						}
					}
					if(infoItem[i].reqLevel > 0)
					{
						reqTxt=reqTxt+" "+keyword.minLevelShort;
						if(playerControl.lvl < infoItem[i].reqLevel)
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorRequirement),infoItem[i].reqLevel);
						}
						else
						{
							reqTxt=reqTxt+" "+string.Format(AddStringColor("{0:0}",colorAttribute),infoItem[i].reqLevel);
						}
					}
					// The line is added only if at least one requirement was appended to the
					// label.
					if(reqTxt != keyword.requiredShort)
					{
						details[i].Add(reqTxt);
					}

					// Socket items list their properties grouped by socket item type instead of
					// the item's own property lists.
					if(infoItem[i].type == eItemType.socket)
					{
						if(infoItem[i].socketProperty != null)
						{
							if(infoItem[i].socketProperty.Length > 0)
							{
								// Empty strings here and below act as blank spacer lines.
								details[i].Add(string.Empty);
								details[i].Add(keyword.socketItemText);
								details[i].Add(string.Empty);

								for(int a = 0;a < infoItem[i].socketProperty.Length;a++)
								{
									// The header line and the property block are added once for
									// each non-empty group a. keyword.socketItemType is
									// indexed by group position, so socketProperty must not have
									// more groups than eSocketItemType has values.
									if(infoItem[i].socketProperty[a].Count > 0)
									{
										details[i].Add(keyword.socketItemType[a]+":");
										CreatePropertyInfoText(i,infoItem[i].socketProperty[a]);
									}
								}
							}
						}
					}
					else
					{
						// Properties from sockets follow the item's own properties in the same
						// list.
						CreatePropertyInfoText(i,infoItem[i].property);
						CreatePropertyInfoText(i,infoItem[i].propertyFromSocket);
					}

					if(infoItem[i].setData != null)
					{
						GUI_Inventory.structEquipedSets tmpData = new GUI_Inventory.structEquipedSets();
						bool foundSet = false;
						// Looks up the equipped-set entry for this item's set; the first match is
						// used.
						foreach(GUI_Inventory.structEquipedSets set in inventoryControl.equipedSets)
						{
							if(set.set == infoItem[i].setData)
							{
								tmpData = set;
								foundSet = true;
								break;
							}
						}
						// If the set is not among the equipped sets, an error line is shown and
						// logged instead of the set block.
						if(!foundSet)
						{
							details[i].Add(string.Empty);
							details[i].Add(string.Format("<color=#cc9900ff>{0}</color>","Set Error"));
							Debug.Log("Cannot find SetData for "+infoItem[i].nameID+"("+infoItem[i].setData.setName+")");
						}
						else
						{
							int equipedItems = tmpData.setItemID.Count;

							// Partial set bonuses appear only when at least two items of the set
							// are equipped.
							if(equipedItems > 1)
							{
								string tmpStr = string.Empty;
								// One bonus entry is shown per equipped item, so bonusProp must
								// hold at least as many entries as there are equipped set items.
								for(int j = 0;j < equipedItems;j++)
								{
									if(tmpData.set.bonusProp[j].property.powerUpEffect != ePowerUp.none)
									{
										CreatePropertyReactText(i,tmpData.set.bonusProp[j].property,true);
									}
									else
									{
										// Only the first total component decides how many values
										// the description takes: fire, ice and lightning get value
										// and value2, the others value alone.
										switch(tmpData.set.bonusProp[j].property.totalComponent[0])
										{
										case eCompType.fireMelee :
										case eCompType.fireRanged :
										case eCompType.fireTotal :
										case eCompType.iceMelee :
										case eCompType.iceRanged :
										case eCompType.iceTotal :
										case eCompType.lightningMelee :
										case eCompType.lightningRanged :
										case eCompType.lightningTotal :
											details[i].Add(string.Format(string.Format(AddStringColor("{0}",colorSet),tmpData.set.bonusProp[j].property.description),tmpData.set.bonusProp[j].value,tmpData.set.bonusProp[j].value2));
											break;
										case eCompType.poisonMelee :
										case eCompType.poisonRanged :
										case eCompType.poisonTotal :
										case eCompType.magicMelee :
										case eCompType.magicRanged :
										case eCompType.magicTotal :
											details[i].Add(string.Format(string.Format(AddStringColor("{0}",colorSet),tmpData.set.bonusProp[j].property.description),tmpData.set.bonusProp[j].value));
											break;
										default :
											details[i].Add(string.Format(string.Format(AddStringColor("{0}",colorSet),tmpData.set.bonusProp[j].property.description),tmpData.set.bonusProp[j].value));
											break;
										}
									}
								}
								// With the whole set equipped, the last bonusProp entry is added
								// as well.
								if(equipedItems == tmpData.set.items.Count)
								{
									if(tmpData.set.bonusProp[tmpData.set.bonusProp.Count-1].property.powerUpEffect != ePowerUp.none)
									{
										CreatePropertyReactText(i,tmpData.set.bonusProp[tmpData.set.bonusProp.Count-1].property);
									}
									else
									{
										tmpStr = string.Format(AddStringColor("{0}",colorSet),tmpData.set.bonusProp[tmpData.set.bonusProp.Count-1].property.description);
										details[i].Add(string.Format(tmpStr,tmpData.set.bonusProp[tmpData.set.bonusProp.Count-1].value));
									}
								}
							}
							details[i].Add(string.Empty);
							details[i].Add(string.Format(AddStringColor("{0}",colorSet),"• "+infoItem[i].setData.setName+" •"));
							// The set name is followed by every item of the set, with the equipped
							// ones in colorSetItemEquiped.
							foreach(SetItemClass.strItems item in infoItem[i].setData.items)
							{
								if(tmpData.setItemID.Contains(item.itemID))
								{
									details[i].Add(string.Format(AddStringColor("{0}",colorSetItemEquiped),item.itemName));
								}
								else
								{
									details[i].Add(string.Format(AddStringColor("{0}",colorSetItem),item.itemName));
								}
							}
						}
					}

				}
			}

			if(i == 0)
			{
				// Window 0 spans the screen between two margins of five boxSide. Example: 1920
				// pixels wide with boxSide 54 gives x 270 and width 1380.
				rectWindow[i] = new Rect(5*boxSide,0,Screen.width-10*boxSide,Screen.height);
			}
			else
			{
				rectWindow[i] = new Rect(compareWindowOrigin.x,compareWindowOrigin.y,5*boxSide,Screen.height);
			}

		}

	}

	/// <summary>
	/// Adds a reaction-chance line, with on-hit taking precedence over on-strike, then the
	/// description line, in the reaction colour or, for set bonuses, the set-reaction colour.
	/// </summary>
	private void CreatePropertyReactText(int itemIndex, PropertyClassNew newProp, bool isSet = false)
	{
		string str = string.Empty;
		Color tmpColor = colorReactionProp;
		if(isSet)
		{
			tmpColor = colorSetReaction;
		}
		if(newProp.chanceOnHit > 0)
		{
			str = string.Format(AddStringColor("{0}",tmpColor), keyword.reactOnHit);
			details[itemIndex].Add(string.Format(str,newProp.chanceOnHit));
		}
		else if(newProp.chanceOnStrike > 0)
		{
			str = string.Format(AddStringColor("{0}",tmpColor),keyword.reactOnStrike);
			details[itemIndex].Add(string.Format(str,newProp.chanceOnStrike));
		}
		// The description is placed inside the colour tag first and then formatted again, so its
		// own placeholder receives the value. Example: "+{0} Strength" with value 5 becomes a
		// coloured "+5 Strength".
		str = string.Format(AddStringColor("{0}",tmpColor),newProp.description);
		details[itemIndex].Add(string.Format(str,newProp.value));
	}

	/// <summary>
	/// Same output as the PropertyClassNew overload, for the older property type.
	/// </summary>
	private void CreatePropertyReactText(int itemIndex, PropertyClass newProp, bool isSet = false)
	{
		string str = string.Empty;
		Color tmpColor = colorReactionProp;
		if(isSet)
		{
			tmpColor = colorSetReaction;
		}
		if(newProp.chanceOnHit > 0)
		{
			str = string.Format(AddStringColor("{0}",tmpColor), keyword.reactOnHit);
			details[itemIndex].Add(string.Format(str,newProp.chanceOnHit));
		}
		else if(newProp.chanceOnStrike > 0)
		{
			str = string.Format(AddStringColor("{0}",tmpColor),keyword.reactOnStrike);
			details[itemIndex].Add(string.Format(str,newProp.chanceOnStrike));
		}
		str = string.Format(AddStringColor("{0}",tmpColor),newProp.description);
		details[itemIndex].Add(string.Format(str,newProp.value));
	}

	/// <summary>
	/// Appends one details line per property to window itemIndex; a null or empty list adds
	/// nothing.
	/// </summary>
	private void CreatePropertyInfoText(int itemIndex, List<PropertyClassNew> property, bool isSet = false)
	{
		if(property != null)
		{
			if(property.Count > 0)
			{
				Color fireColor = colorDamageType[1];
				Color poisonColor = colorDamageType[2];
				Color iceColor = colorDamageType[5];
				Color lightningColor = colorDamageType[6];
				Color magicColor = colorDamageType[4];
				// With isSet every element colour becomes colorSet, but the reaction lines passed
				// on from here keep the normal reaction colour.
				if(isSet)
				{
					fireColor = colorSet;
					poisonColor = colorSet;
					iceColor = colorSet;
					lightningColor = colorSet;
					magicColor = colorSet;
				}

				foreach(PropertyClassNew Prop in property)
				{
					// Power-up properties are shown as reaction text, whatever their exec mode.
					if(Prop.powerUpEffect != ePowerUp.none)
					{
						CreatePropertyReactText(itemIndex,Prop);
					}
					else if(Prop.execMode == eExecMode.onItem)
					{
						// Only the first item component selects the colour and whether value2 is
						// passed: fire, ice and lightning show a range, while poison and magic
						// show a single value.
						switch(Prop.itemComponent[0])
						{
						case eItemCompType.Item_damFire :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",fireColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eItemCompType.Item_DamPoison :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",poisonColor),Prop.description),Prop.value));
							break;
						case eItemCompType.Item_damIce :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",iceColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eItemCompType.Item_damLightning :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",lightningColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eItemCompType.Item_damMagic :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",magicColor),Prop.description),Prop.value));
							break;
						default :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",colorAttribute),Prop.description),Prop.value));
							break;
						}
					}
					else
					{
						// Properties that do not apply to the item itself use the first total
						// component, grouped by element over melee, ranged and total.
						switch(Prop.totalComponent[0])
						{
						case eCompType.fireMelee :
						case eCompType.fireRanged :
						case eCompType.fireTotal :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",fireColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eCompType.poisonMelee :
						case eCompType.poisonRanged :
						case eCompType.poisonTotal :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",poisonColor),Prop.description),Prop.value));
							break;
						case eCompType.iceMelee :
						case eCompType.iceRanged :
						case eCompType.iceTotal :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",iceColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eCompType.lightningMelee :
						case eCompType.lightningRanged :
						case eCompType.lightningTotal :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",lightningColor),Prop.description),Prop.value,Prop.value2));
							break;
						case eCompType.magicMelee :
						case eCompType.magicRanged :
						case eCompType.magicTotal :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",magicColor),Prop.description),Prop.value));
							break;
						default :
							details[itemIndex].Add(string.Format(string.Format(AddStringColor("{0}",colorAttribute),Prop.description),Prop.value));
							break;
						}
					}
				}

			}
		}
	}

	/// <summary>
	/// Wraps each "{...}" placeholder in a colour tag and leaves the text around it uncoloured.
	/// Example: "{0:n0} Gold" with colour (1, 0.5, 0, 1) becomes
	/// "&lt;color=#ff7f00ff&gt;{0:n0}&lt;/color&gt; Gold", because 0.5 × 255 truncates to 127 (7f).
	/// </summary>
	private string AddStringColor(string input, Color color)
	{
		string output = string.Empty;

		// The number of '{' characters gives the number of placeholders; input without one comes
		// back unchanged.
		int numberSeperator = input.Split(new char[]{'{'}).Length  - 1;

		for(int i = 0;i < numberSeperator;i++)
		{
			// Copies the text before the next '{', then opens a tag whose RGBA hex digits come
			// from truncated 0 to 255 channel values.
			output=output+input.Substring(0, input.IndexOf("{"))+
				string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>", (int)(color.r * 255f), (int)(color.g * 255f), (int)(color.b * 255f), (int)(color.a * 255f));
			input=input.Substring(input.IndexOf("{"));
			// Copies the placeholder up to and including its '}' and closes the tag, then
			// continues after the brace.
			output=output+input.Substring(0, input.IndexOf("}")+1)+"</color>";
			input=input.Substring(input.IndexOf("}")+1);
		}

		// Any text after the last placeholder is appended uncoloured.
		output = output+input;

		return output;
	}

}
