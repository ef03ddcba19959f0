using UnityEngine;


/// <summary>
/// Values are written to a byte stream, so never renumber them; add new items only in unused gaps.
/// </summary>
public enum ItemType 
{
	// ORDINE BYTE-STREAM
	
	// NON MODIFICARE!
	
	None 			= 0,
	
	Itm_Sword		,     //  "sword"
	Itm_Shield		,     //  "shield"
	Itm_Bow		    ,      //  "bow"
	Itm_Bomb        ,     //  "bombs"
	Itm_Lantern		,     //  "lantern"
	Itm_Shovel		,     //  "shovel"
	Itm_Mandolino	,     //  "mandolin"
	Itm_Empty       = 15,

    /// <summary>
    /// Asks for a random pick instead of naming an item.
    /// </summary>
    Random = 16,            // Fai random (per eventi come ARPlease...)

	CoinA        = 17,
	Heart        ,     //  "heart"
	Key          ,     //  "key"
	_obsolete_BossKey    ,          // ex "bossKey"
	Bombs        ,     //  "bombs"
	Arrows       ,
	BigHeart     ,     //  "big_heart"
	CoinB        ,     //  "coinB"
	CoinC        ,     //  "coinC"
	Coins        ,     //  "coins"

    
	/// <summary>
	/// Eight boss keys fill 30 to 37.
	/// </summary>
	BossKey_1    = 30,     //  "BossKey:#"
	BossKey_2    ,     
	BossKey_3    ,     
	BossKey_4	,      
	BossKey_5	,      
	BossKey_6	,      
	BossKey_7	,      
	BossKey_8	,       
	
	/// <summary>
	/// Twenty extra keys fill 40 to 59.
	/// </summary>
	ExtraKey_1	 = 40,     //  ""Portal"
	ExtraKey_2	,      //  ""FPortal"
	ExtraKey_3	,      //  ""TPortal" (tower)
	ExtraKey_4	,      //  ""CPortal"
    ExtraKey_5  ,
    ExtraKey_6  ,
    ExtraKey_7  ,
    ExtraKey_8  ,
    ExtraKey_9  ,
    ExtraKey_10 ,
    ExtraKey_11 ,
    ExtraKey_12 ,
    ExtraKey_13 ,
    ExtraKey_14 ,
    ExtraKey_15 ,
    ExtraKey_16 ,
    ExtraKey_17 ,
    ExtraKey_18 ,
    ExtraKey_19 ,
    ExtraKey_20 ,
	
	/// <summary>
	/// Twelve collectibles fill 101 to 112.
	/// </summary>
	Clt_1		=  101,
	Clt_2		,
	Clt_3		,
	Clt_4		,
	Clt_5		,
	Clt_6		,
	Clt_7		,
	Clt_8		,
	Clt_9		,
	Clt_10		,
	Clt_11		,
	Clt_12		,

	TheEnd		 = 200,

	Max

}
