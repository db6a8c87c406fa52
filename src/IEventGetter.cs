/// <summary>
/// Receives CustomMessage objects through Call and exposes an OnDestroy hook.
/// </summary>
public interface IEventGetter
{
    void Call(CustomMessage message);
    void OnDestroy();
}
