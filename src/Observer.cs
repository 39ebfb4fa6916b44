/// <summary>
/// Receives the notifications of an Observable it was added to; arg is what the Observable passed
/// to NotifyObservers.
/// </summary>
public interface Observer
{
    void OnUpdate(Observable o, object arg);
}
