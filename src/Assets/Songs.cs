/*
 * Holds piano melodies as static tables: each SongN array lists scale degrees, from 1 to 8 in the
 * shown songs, and SongNSpace holds the spacing for each of its notes.
 */
using UnityEngine;

public class Songs{

	/// <summary>
	/// These are the shared default spacings. Static initializers run in text order, so they must
	/// stay above the arrays that use them; placed below, the arrays would read 0. An array copies
	/// the values when it is built, so changing ns1 at runtime does not alter Song1Space.
	/// </summary>
	public static float ns1 = 0.5f;
    public static float ns2 = 0.3f;
    public static float ns3 = 0.4f;
    public static float ns4 = 0.3f;
    public static float ns5 = 0.4f;
    public static float ns7 = 0.3f;
    public static float ns8 = 0.4f;

    /// <summary>
    /// Song1 and Song1Space both hold 42 entries, so note i pairs with spacing i. In Song1Space the
    /// 0.9f entries at indexes 7, 14, 21, 28 and 35 give longer gaps than ns1's 0.5.
    /// </summary>
    public static int[] Song1 = { 1, 1,5,5,6,6,5,4,4,3,3,2,2,1,
    5,5,4,4,3,3,2,
    5,5,4,4,3,3,2,
    1,1,5,5,6,6,5,4,4,3,3,2,2,1};

    //定义每个音阶之间的间距
    public static float[] Song1Space = { ns1, ns1, ns1, ns1, ns1, ns1, ns1,0.9f,ns1,ns1,ns1,ns1,ns1,ns1,0.9f,ns1,ns1,ns1,ns1,ns1,ns1,0.9f,ns1,ns1,ns1,ns1,ns1,ns1,0.9f,ns1,ns1,ns1,ns1,ns1,ns1,0.9f,ns1,ns1,ns1,ns1,ns1,ns1};

    /// <summary>
    /// Song2 and Song2Space both hold 32 entries. From index 15 the gaps mostly alternate between
    /// 0.3 and 0.2 instead of using ns2.
    /// </summary>
    public static int[] Song2 = { 1, 2, 3, 1, 1, 2, 3, 1, 3, 4, 5, 3, 4, 5, 5, 6, 5, 4, 3, 1, 5, 6, 5, 4, 3, 1, 1, 5, 1, 1, 5, 1 };
    //定义每个音阶之间的间距
    public static float[] Song2Space = { ns2,ns2,ns2, ns2,ns2,ns2,ns2,ns2,ns2,ns2,ns2,0.5f,ns2,ns2,0.5f,0.3f,0.2f,0.3f,0.2f,0.3f,0.3f,0.3f,0.2f,0.3f,0.2f,0.3f,0.3f,ns2,ns2,0.5f,ns2,ns2};

    public static int[] Song3 = { 1, 1, 1, 3, 5, 5, 5, 5, 6, 6, 6, 8,5,4,4,4,6,
    3,3,3,3,2,2,2,2,5,5,1,1,1,3,5,5,5,5,6,6,6,8,5,4,4,4,6,3,3,3,3,3,3,2,2,2,3,1 };
    /// <summary>
    /// Song3Space uses 1f for its longest gaps and four 0.25f entries for a quick run.
    /// </summary>
    public static float[] Song3Space = { ns3, ns3, 
        ns3, ns3, ns3, ns3, ns3,
        ns3, ns3, ns3,ns3,ns3,ns3,1f,
        ns3, ns3, ns3, ns3, ns3,ns3,ns3,
        ns3, ns3, ns3, ns3,ns3,1f,
        ns3, ns3, ns3, ns3, ns3,ns3,ns3,
        ns3, ns3, ns3, ns3,ns3,ns3,1f,
        ns3, ns3, ns3, ns3,0.25f,0.25f,0.25f,0.25f,ns3,ns3,
        ns3, ns3,
        ns3, ns3 };

    public static int[] Song4 = { 5, 6, 5, 6, 5, 6, 5,5,8,8,6,5,
    5,3, 5,5,3,3, 5,5,3,
    2, 4,3, 2, 1,1,1};
    public static float[] Song4Space = { ns3, ns3, ns3, ns3, ns3, ns3, ns3,0.8f,ns3,ns3,ns3,ns3,ns3,ns3,0.8f,ns3,ns3,ns3,ns3,ns3,ns3,0.8f,ns3,ns3,ns3,ns3,ns3,ns3};

    public static int[] Song5 = { 5,8,6,5,5,3,5,6,8,5,5,6,5,3,
    2,2,3,5,3,
    2,3,1,6,5,6,5,3,6,5,5,5,3,2,1,1,1,
    2,3,1};
    public static float[] Song5Space = { ns4,0.5f,ns4,ns4,0.5f,0.6f,0.3f,0.3f,0.3f,0.3f,0.5f,0.7f,0.5f,ns4,
    ns4,ns4,ns4,0.5f,0.3f,0.3f,0.3f,0.3f,0.8f,ns4,ns4,ns4,0.5f,ns4,ns4,0.5f,ns4,ns4,ns4,ns4,1f,ns4,ns4,ns4,ns4};

    public static int[] Song6 = { 5,5,5,5,6,6,6,
    6,5,3,5,3,3,3,3,3,4,4,4,4,
    3,1,3,1,8,6,7,8,6,
    5,5,6,5,4,3,1,1,1,1,1};
    public static float[] Song6Space = { ns5,ns5,ns5,ns5,ns5,ns5,ns5,
        ns5,ns5,0.8f,0.8f,0.8f,0.9f,ns5,ns5,ns5,ns5,ns5,ns5,ns5,ns5,
        0.8f,0.8f,0.8f,0.9f,1f,
        ns5,ns5,ns5,ns5,1f,
        ns5,ns5,ns5,ns5,0.8f,
        ns5,ns5,ns5,1f};

    public static int[] Song7 = { 3,6,5,3,3,6,5,3,5,6,8,5,
    6,5,
    2,3,5,2,3,5,2,3,5,6,
    3,2,1};
    public static float[] Song7Space = { ns7,0.5f,ns7,0.5f,0.5f,0.5f,ns7,0.8f,0.5f,ns7,0.5f,0.5f,
    0.5f,ns7,
    0.8f,0.5f,ns7,1f,0.5f,ns7,1f,0.5f,ns7,0.5f,0.5f,0.5f,ns7};

    public static int[] Song8 = { 5,5,5,5,5,5,3,5,6,
5,3,2,3,5,5,3,
5,3,2,1,3,2,3,3,2,1,1,2,6,6,5,3,6,
5,5,3,2,3,
5,5,3,2,3,
5,3,2,3,1,1,2,3,1};

    public static float[] Song8Space = { ns8,ns8,ns8,0.8f,ns8,ns8,0.6f,ns8,ns8,
        0.3f,0.2f,0.3f,0.35f,0.35f,0.8f,ns8,ns8,
        0.35f,0.3f,0.3f,ns8,ns8,0.8f,ns8,ns8,0.8f,ns8,ns8,0.8f,0.7f,0.35f,ns8,ns8,ns8,
        0.8f,ns8,ns8,ns8,ns8,
        1.1f,ns8,ns8,ns8,ns8,ns8,ns8,ns8,ns8,ns8,ns8,ns8,ns8};
}
