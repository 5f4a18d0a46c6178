using UnityEngine;

/// <summary>
/// The list of chat lines a DDChatInput posts into. DDChatInput only checks that one is set; the
/// chat panel shows its lines through DDChatScroller.
/// </summary>
public class DDChatList : MonoBehaviour
{
}
