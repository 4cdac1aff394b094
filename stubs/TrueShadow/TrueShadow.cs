// Stand-in for the LeTai.TrueShadow UI shadow component (only `enabled` is used; it draws nothing here).
using UnityEngine;

namespace LeTai.TrueShadow
{
    /// <summary>A UI shadow; turning it on or off is all the game does with it.</summary>
    public class TrueShadow : MonoBehaviour
    {
    }
}
