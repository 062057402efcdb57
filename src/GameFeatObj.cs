/*
 * Keeps a single object alive across scene loads that starts an Android ad plugin through JNI and
 * places, shows or hides icon ads. Start lets only the first instance initialize and persist, and
 * later copies destroy themselves. init_GF must run before the icon methods, which use the plugin
 * and activity it stores.
 */
using System;
using UnityEngine;

[Serializable]
public class GameFeatObj : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance.
    /// </summary>
    public static bool initFlg = false;

    private int yoko;
    private int tate;
    private AndroidJavaClass plugin; 
    private AndroidJavaClass unityPlayer;
    private AndroidJavaClass gfAppController;
    private AndroidJavaObject activity; 
    private bool IconAdFlg;

    public virtual void Awake()
    {
        // Cell size is a fifth of the width and a ninth of the height, e.g. 1080x1920 gives
        // 216x213.
        yoko = Screen.width / 5;
        tate = Screen.height / 9;
    }

	// Use this for initialization
	public virtual void Start()
    {
        if (initFlg == false)
        {
            initFlg = true;
            init_GF();
		    DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Later copies, such as those created when a scene reloads, are removed so the plugin
            // is activated once.
            Destroy(gameObject);
        }
	}
    
	// Update is called once per frame
	public virtual void Update()
    {
	}

    public virtual void OnLevelWasLoaded()
    {
	}

    public virtual void init_GF()
    {
        unityPlayer  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        plugin = new AndroidJavaClass("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");
        plugin.CallStatic("activateGF", new object[]{ activity, true, true, true});
    }
	
    public virtual void iconAdVisible()
    {
        plugin.CallStatic("initIconAd", new object[]{ activity });
        // Four same-sized icons whose fourth argument steps by one cell, e.g. 216, 432, 648, 864.
        plugin.CallStatic("setIconAd", new object[]{ activity, yoko, tate, yoko, 0 });
    	plugin.CallStatic("setIconAd", new object[]{ activity, yoko, tate, yoko * 2, 0 });
        plugin.CallStatic("setIconAd", new object[]{ activity, yoko, tate, yoko * 3, 0 });
        plugin.CallStatic("setIconAd", new object[]{ activity, yoko, tate, yoko * 4, 0 });
        plugin.CallStatic("loadIconAd", new object[]{ activity });
    }

    public virtual void invisibleIconAd()
    {
        plugin.CallStatic("invisibleIconAd", new object[]{ activity });
    }

    public virtual void visibleIconAd()
    {
        plugin.CallStatic("visibleIconAd", new object[]{ activity });
    }
}
