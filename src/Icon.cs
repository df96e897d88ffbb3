using UnityEngine;

/// <summary>
/// Taskbar pictures of a program, normal and while it is open.
/// </summary>
public class Icon : MonoBehaviour
{
    public Sprite Icon_Normal;
    public Sprite Icon_Active;
}
