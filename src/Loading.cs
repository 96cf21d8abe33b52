using UnityEngine;

public class Loading : MonoBehaviour {
    [SerializeField] private Scenes scenes;

    // Write scene name in this function and create new scnene
    public void LoadScene() {
        // timeScale survives scene loads, so without this reset a scene left while paused would
        // start frozen.
        Time.timeScale = 1f;
        // Each Scenes enum value must equal the target scene's build index.
        Application.LoadLevel((int)scenes);
    }

    // Loading screen + Reset current scene
    public void NextAndReplay() {
        MyAdvertisement.ShowFullNormal();
        Time.timeScale = 1f;
        Application.LoadLevel((int)scenes);
    }
}
