/*
 * Downloads a theme's assets while showing a whole-number percentage and an endlessly spinning
 * image. On completion it hands the task to onTaskComplete, clears it and dismisses; cancelling
 * dismisses through AnimateDismiss, which cancels any task still pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogDownloadProgressController : DialogController
{
	[SerializeField]
	private RawImage imgProgress;
	[SerializeField]
	private Text textProgress;

	private WWWExecutor.Task task;

	public ThemeBean themeBean { get; set; }

	public Action<DialogDownloadProgressController, WWWExecutor.Task> onTaskComplete { get; set; }

	protected override void Start ()
	{
		task = AssetBundleUtils.DownloadThemeAsset (themeBean, (percent) => {
			// The fraction is floored, so 0.456 shows as 45%.
			UpdateProgressPercentage(Mathf.FloorToInt(percent * 100f));
		}, () => {
			OnTaskComplete ();
		});
		UpdateProgressPercentage (0);
		ActionRunRotateBy action = new ActionRunRotateBy (this, imgProgress.transform,
			new Vector3(0f, 0f, -90f), 0.5f);
		new ActionRunRepeat(this, action, -1).Run();
		base.Start ();
	}

	private void UpdateProgressPercentage(int percent) {
		textProgress.text = percent + "%";
	}

	private void OnTaskComplete() {
		if(onTaskComplete != null) {
			onTaskComplete ( this, task );
		}
		// Cleared before Dismiss so that AnimateDismiss cannot cancel a task that has already
		// finished.
		task = null;
		Dismiss ();
	}

	public void OnClickCancel() {
		AnimateDismiss ();
	}

	protected override void AnimateDismiss ()
	{
		if(task != null) {
			WWWExecutor.Instance.CancelTask ( task );
		}
		base.AnimateDismiss ();
	}

}
