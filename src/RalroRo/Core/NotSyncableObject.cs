/// <summary>
/// Base of records kept only on the device, never backed up to the server.
/// </summary>
public class NotSyncableObject
{
}
