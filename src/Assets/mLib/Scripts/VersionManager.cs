/*
 * On Start, fetches JSON from url and reads its v and g fields. v is parsed as the store version
 * code. The saved code is raised to versionCodeOnDevice if lower and then saved, and a
 * notification shows when the saved code is below the store's. A g value different from the saved
 * gift shows the gift button and hides the pro button. CheckGiftBox records that value as seen,
 * saves it and opens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VersionManager : Singleton<VersionManager> 
{
	public GameObject proVersionBtn;
	public GameObject giftBtn;
	public Animator giftAnimator;
	public int versionCodeOnStore;
	[SerializeField]
	private int versionCodeOnDevice;
	[SerializeField]
	private string url;

	private string giftStringUrl = string.Empty;

	private IEnumerator CheckHTTP()
	{
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		}
		else if (www.isDone)
		{
			PlayerInfo player = PlayerInfo.CreateFromJSON(www.text);
			if (player.v != null)
			{
				// int.Parse throws on a non-numeric v, ending the coroutine before g is read.
				versionCodeOnStore = int.Parse(player.v);
				if (SaveManager.versionCode < versionCodeOnDevice)
				{
					SaveManager.versionCode = versionCodeOnDevice;
					SaveManager.SaveFile();
				}
				if (SaveManager.versionCode < versionCodeOnStore)
				{
					GUIManager.Instance.ShowNotificationMenu();
				}
			}
			if (player.g != null)
			{
				giftStringUrl = player.g;
				if (SaveManager.gift == string.Empty || (SaveManager.gift != player.g))
				{
					giftBtn.SetActive(true);
					giftAnimator.enabled = true;
					proVersionBtn.SetActive(false);
				}
			}
		}
	}

	public void CheckGiftBox()
	{
		giftAnimator.enabled = false;
		if (giftStringUrl != string.Empty && SaveManager.gift != giftStringUrl)
		{
			SaveManager.gift = giftStringUrl;
			SaveManager.SaveFile();
		}

		// With no g received, the button falls back to a fixed store page.
		if (giftStringUrl == string.Empty)
		{
			giftStringUrl = "https://play.google.com/store/apps/details?id=com.example.giftapp";
		}
		Application.OpenURL(giftStringUrl);
	}
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(CheckHTTP());
	}

	public class PlayerInfo 
	{
		public string v;
		public string g;

		public static PlayerInfo CreateFromJSON(string jsonString) 
		{
			// JsonUtility leaves missing fields null, which the null checks in CheckHTTP rely on.
			// Malformed text is rethrown as an ArgumentException with the parser's message.
			try
			{
				return JsonUtility.FromJson<PlayerInfo>(jsonString);
			}
			catch (System.ArgumentException e)
			{
				throw new System.ArgumentException("Invalid json string: " + e.Message);
			}
		}
	}
}
