/*
 * Declares an empty component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MPPlayer : MonoBehaviour
{
}
