/// <summary>
/// Dialog with no behavior of its own; GDPRController shows it on disagree and dismisses it when
/// message 4499 arrives.
/// </summary>
public class DialogDeletingData : DialogController
{

}
