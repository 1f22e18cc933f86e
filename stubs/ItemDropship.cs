// Stand-in for the game's ItemDropship: the engine calls Start and Update, the plugin patches them.
using UnityEngine;

public class ItemDropship : MonoBehaviour
{
    private void Start() { }
    private void Update() { }
}
