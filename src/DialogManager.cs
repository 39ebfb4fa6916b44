/*
 * Keeps a bottom-to-top stack of open dialogs under one foreground canvas, which the Instance
 * getter builds on first use. ShowDialog clones a prefab under that canvas, subscribes to its
 * events, and places it in _dialogList and in sorting order, keeping a top-priority dialog above
 * normal ones shown later. Dialog events come back through OnDialogEvent. A full-screen dialog
 * that finishes showing hides the canvases beneath it. A dialog that starts dismissing leaves the
 * list, and if it was full screen the canvases below are re-enabled. Escape closes a
 * back-cancelable top dialog or, with none open, asks to quit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DialogManager : MonoBehaviour 
{

	public event DialogController.OnDialogEvent onDialogEvent;
	static DialogManager _instance;

	[SerializeField] Canvas _foregroundCanvas;

	/// <summary>
	/// Position in this list times 100 is the sortingOrder a dialog gets when added. Entries leave
	/// when they start dismissing, not when destroyed.
	/// </summary>
	private List<DialogController> _dialogList = new List<DialogController>();

	public static DialogManager Instance
	{
		get
		{
			// The ForegroundCanvas child is built before AddComponent<DialogManager>, because
			// AddComponent runs Awake at once and Init finds that child by name.
			if(_instance == null)
			{
				GameObject go = new GameObject("DialogManager");
				GameObject foregroundCanvasGO = new GameObject("ForegroundCanvas");
				foregroundCanvasGO.transform.SetParent(go.transform);

				foregroundCanvasGO.AddComponent<Canvas>();
				foregroundCanvasGO.AddComponent<CanvasScaler>();
				foregroundCanvasGO.AddComponent<GraphicRaycaster>();

				_instance = go.AddComponent<DialogManager>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}

	void Awake()
	{
		Init();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public List<DialogController> dialogs
	{
		get { return _dialogList; }
	}

	void Init()
	{
		// Needs a child named ForegroundCanvas holding a CanvasScaler and a Canvas. The canvas
		// scales from a 1080x1920 portrait reference and renders through whatever Camera.main is
		// at this moment.
		GameObject foregroundGO = transform.Find("ForegroundCanvas").gameObject;
		CanvasScaler foregroundCanvasScaler = foregroundGO.GetComponent<CanvasScaler>();
		foregroundCanvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		foregroundCanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		foregroundCanvasScaler.referenceResolution = new Vector2(1080, 1920);
		foregroundCanvasScaler.referencePixelsPerUnit = 100;

		_foregroundCanvas = foregroundGO.GetComponent<Canvas>();
		_foregroundCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		_foregroundCanvas.worldCamera = Camera.main;
		_foregroundCanvas.sortingLayerID = SortingLayer.NameToID("Dialogs");
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			{
				int dialogCount = currentDialogCount;
				if(dialogCount > 0)
				{
					DialogController controller = GetTopDialog();
					if(controller.backCancelable)
					{
						controller.Dismiss();
					}
				}
				else
				{
					DialogTwoButtonsController.Show("DO YOU REALLY WANT TO QUIT?", "QUIT", DialogTwoButtonsController.ButtonColor.GREEN, "PLAY MORE", DialogTwoButtonsController.ButtonColor.YELLOW, delegate(DialogController dialog)
					{
						// Only the first button has a callback. If the exit ad is shown, the app
						// does not quit here; otherwise it quits at once.
						if (AdManager.GetInstance().ShowAdIfCan(AdManager.AdEntry.FullScreenExitApp, AdManager.AdEntry.FullScreenExitApp.ToString(), null))
						{
							Debug.Log(">>>TRUE");
						}
						else
						{					
							Debug.Log(">>>FALSE");
							Application.Quit();
						}
					}, null);
				}
			}
		}
	}

	//=============================================================

	public GameObject LoadDialog(string res)
	{
		return Resources.Load<GameObject>("Prefabs/Dialogs/"+res);
	}

	public DialogController GetTopDialog()
	{
		// With no dialog open, Count-1 is -1 and the List indexer throws.
		return _dialogList[_dialogList.Count-1];
	}
	
	/// <summary>
	/// Example: the list is [A, T] with T top priority. Showing normal N takes the middle branch
	/// and inserts N at 1, giving [A, N, T]. N gets order 100 and T gets 200, so T stays on top.
	/// Only the last entry's flag is checked.
	/// </summary>
	public DialogController ShowDialog(GameObject prefab)
	{
		GameObject go = GameObject.Instantiate(prefab, _foregroundCanvas.transform);
		DialogController dialogController = go.GetComponent<DialogController>();
		dialogController.onDialogEvent += OnDialogEvent;
		Canvas dialogCanvas = dialogController.GetComponent<Canvas>();

		if(dialogController.isTopPriority)
		{
			int index = _dialogList.Count;
			_dialogList.Insert(index, dialogController);
			dialogController.transform.SetSiblingIndex(index);
			dialogCanvas.sortingOrder = index * 100;
		}
		else if(_dialogList.Count > 0)
		{
			DialogController current = _dialogList[_dialogList.Count-1];
			if(current.isTopPriority)
			{
				int index = _dialogList.Count - 1;
				dialogController.transform.SetSiblingIndex(index);
				_dialogList.Insert(index, dialogController);
				dialogCanvas.sortingOrder = index * 100;
				current.GetComponent<Canvas>().sortingOrder = (_dialogList.Count-1) * 100;
			}
			else
			{
				_dialogList.Add(dialogController);
				dialogCanvas.sortingOrder = (_dialogList.Count-1)*100;
			}
		}
		else
		{
			_dialogList.Add(dialogController);
			dialogCanvas.sortingOrder = (_dialogList.Count-1)*100;
		}

		return dialogController;
	}

	public void CloseAll()
	{
		// Iterates a snapshot because the AnimateDismissStart handler removes dialogs from
		// _dialogList, and a foreach over a List that changes throws.
		var copy = new DialogController[_dialogList.Count];
		_dialogList.CopyTo(copy);

		foreach(var dialog in copy)
		{
			dialog.Dismiss();
		}
	}

	public void OnClickClose()
	{
		DialogController controller = GetTopDialog();
		if(controller != null)
		{
			controller.OnClickClose();
		}
	}

	//=============================================================

	void OnDialogEvent(DialogController sender, DialogController.EventType etype)
	{
		print("on dialog event = " + sender.GetType() + "   " + etype.ToString());
		switch(etype)
		{
		case DialogController.EventType.AnimateShowStart:
			break;
		case DialogController.EventType.AnimateShowFinish:
			OnAnimateShowFinish(sender);
			break;
		case DialogController.EventType.AnimateDismissStart:
			OnAnimateDismissStart(sender);
			break;
		case DialogController.EventType.AnimateDismissFinish:
			Destroy(sender.gameObject);
			break;
		case DialogController.EventType.OnDestroy:
			OnDestroyDialog(sender);
			break;
		}
		

		if(onDialogEvent != null)
		{
			onDialogEvent(sender, etype);
		}
	}

	void OnAnimateShowFinish(DialogController dialog)
	{	
		// Walks down from the top, hiding canvases through the first full-screen dialog met. The
		// sender is skipped, so its own flag does not stop the walk. Example: when C shows in [A
		// full, B, C full], B and A are hidden and the walk stops at A.
		if(_dialogList.Count>0 && _dialogList[_dialogList.Count-1].isFullScreen)
		{
			for(int i=_dialogList.Count-1;i>=0;--i)
			{
				if(_dialogList[i] != dialog)
				{
					Canvas canvas = _dialogList[i].GetComponent<Canvas>();
					if(canvas!=null)
					{
						canvas.enabled = false;
					}

					if(_dialogList[i].isFullScreen)
					{
						break;
					}
				}
			}
		}
	}

	void OnAnimateDismissStart(DialogController dialog)
	{
		// Removal at the start of the animation means GetTopDialog and Escape already see the
		// dialog beneath while this one slides out.
		_dialogList.Remove(dialog);

		if(dialog.isFullScreen)
		{
			for(int i=_dialogList.Count-1;i>=0;i--)
			{
				Canvas canvas = _dialogList[i].GetComponent<Canvas>();
				if(canvas!=null)
				{
					canvas.enabled = true;
				}

				if(_dialogList[i].isFullScreen)
				{
					break;
				}
			}
		}
	}

	void OnDestroyDialog(DialogController dialog)
	{
		Destroy(dialog.gameObject);
	}

	//=============================================================

	public int currentDialogCount
	{
		get { return _dialogList.Count; }
	}

}
