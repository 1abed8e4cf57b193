using UnityEngine;

/// <summary>
/// Base of the actions a menu button runs: the button's onClick is wired to execute.
/// </summary>
public class MenuAction : MonoBehaviour
{
    public virtual void execute()
    {
    }
}
