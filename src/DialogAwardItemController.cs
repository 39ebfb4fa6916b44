/*
 * Shows an award dialog for one theme's backdrop. Start asks the thumbnail loader for the texture,
 * and the callback shows it and records whether this dialog must destroy it. Use saves the
 * backdrop as selected, lowers the unseen-backdrop count by one, notifies listeners and switches
 * the theme. Cancel only dismisses.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAwardItemController : DialogController
{
	[HideInInspector]
	public ThemeBean bean;
	[HideInInspector]
	public Game game;

	[SerializeField]
	RawImage image;

	bool needDestroy = false;

	/// <summary>
	/// The back key never closes this dialog, so only its two buttons do.
	/// </summary>
	public override bool backCancelable {
		get {
			return false;
		}
	}

	protected override void Start ()
	{
		ThemeThumbLoader.instance.GetThumbTexture (bean, ThemeConfigType.Backdrop, OnThumbnailCreated);
		base.Start ();
	}

	protected override void OnDestroy ()
	{
		if (needDestroy) {
			Destroy (image.texture);
		}
		base.OnDestroy ();
	}

	public void OnClickButtonUse ()
	{
		Prefs.Instance.SetInt ("selected_background", bean.id);
		Prefs.Instance.Save ();
		Dismiss ();
		Prefs.Instance.SetInt ("unseen_new_backdrop_count",
			Prefs.Instance.GetInt ("unseen_new_backdrop_count") - 1);
		Prefs.Instance.Save ();
		Notification.Publisher.Instance.Publish ("unseen_backdrop_change", null);
		GameTheme.instance.ChangeConfig (ThemeConfigType.Backdrop, bean.id + string.Empty);
		AppUtils.Upload101WithTab ("solitaire_background_use", string.Empty, bean.tab);
	}

	void OnThumbnailCreated (Texture2D tex, bool needDestroy)
	{
		image.texture = tex;
		this.needDestroy = needDestroy;
	}

	public void OnClickButtonCancel ()
	{
		Dismiss ();
	}

}
