/*
 * Returns the skin at the selected index; an index outside the array throws.
 */
using UnityEngine;

public class CharacterSlider : MonoBehaviour {

    public GameObject[] skins;
    public int selected;

    public GameObject getMainSkin()
    {
        return skins[selected];
    }
}
