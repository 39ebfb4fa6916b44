/*
 * Drives the consent flow through numbered host messages and dialogs. CheckGDPR runs from Start
 * and sends 4407. HandleGDPRMessage reacts to 4407 by showing the agreement dialog, and to 4499 by
 * closing the deleting dialog and showing either DialogDelete or DialogNetError.
 * PerformGDPRDisgree keeps its isGuide flag so the error dialog can repeat the same request.
 */
using UnityEngine;

public class GDPRController : MonoBehaviour
{
	private DialogDeletingData m_DeletingDialog;
	private bool isCancelByGuide = true;

	static private GDPRController sInstance = null;

	void Awake()
	{
		sInstance = this;
		DontDestroyOnLoad (this);
	}

	void Start()
	{
		CheckGDPR ();
	}

	static public GDPRController Instance
	{
		get {
			// AddComponent runs Awake at once, and Awake sets sInstance, so the new component is
			// the one returned and it survives scene loads.
			if (null == sInstance) {
				GameObject manager = new GameObject ("GDPRController");
				manager.AddComponent<GDPRController> ();
			}
			return sInstance;
		}
	}

	public void CheckGDPR()
	{
		AppUtils.SendHostMessage (4407, 0, 0);
	}

	public void ShowAgreementDialog()
	{
		GameObject dialogPrefab = DialogManager.Instance.LoadDialog ("DialogGDPRAgreement");
		DialogManager.Instance.ShowDialog (dialogPrefab);
	}

	public void PerformGDPRDisgree(bool isGuide)
	{
		isCancelByGuide = isGuide;
		GameObject deletePrefab = DialogManager.Instance.LoadDialog ("DialogDeletingData");
		m_DeletingDialog = DialogManager.Instance.ShowDialog (deletePrefab) as DialogDeletingData;
		// arg1 is 1 on the guide path and 2 otherwise. The dialog reference is kept so a later
		// 4499 can dismiss it.
		AppUtils.SendHostMessage (4405, isGuide ? 1 : 2, 0);
	}

	public void PerformGDPRAgree()
	{
		GameObject dialogPrefab = DialogManager.Instance.LoadDialog ("DialogAgree");
		DialogManager.Instance.ShowDialog (dialogPrefab);
		AppUtils.SendHostMessage (4404, 0, 0);
	}

	public void HandleGDPRMessage(string msgStr)
	{
		Message msg = Message.Obtain (msgStr);
		switch (msg.what) {
		case 4407: {
				// Only arg1 == 1 shows the dialog and stores under_gdpr; any other value leaves
				// the pref unchanged.
				bool isGDPR = msg.arg1 == 1;
				if (isGDPR) {
					ShowAgreementDialog ();
					Prefs.Instance.SetBool ("under_gdpr", true);
					Prefs.Instance.Save ();
				}
		}
			break;
		case 4499: {
				if (null != m_DeletingDialog) {
					m_DeletingDialog.Dismiss ();
					m_DeletingDialog = null;
				}
				if (msg.arg1 == 1) {
					GameObject dialogPrefab = DialogManager.Instance.LoadDialog ("DialogDelete");
					DialogManager.Instance.ShowDialog (dialogPrefab);
				} else {
					GameObject errorDialogPrefab = DialogManager.Instance.LoadDialog ("DialogNetError");
					var errorDialog = DialogManager.Instance.ShowDialog (errorDialogPrefab) as DialogNetError;
					errorDialog.isGuide = isCancelByGuide;
				}
		}
			break;
		}
	}
}
