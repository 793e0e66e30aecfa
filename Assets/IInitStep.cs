using System.Collections;

/// <summary>
/// One step of the boot sequence, run as a coroutine.
/// </summary>
public interface IInitStep
{
	string GetName();
	IEnumerator Execute();
}
