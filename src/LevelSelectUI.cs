using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level select: only the levels up to the highest unlocked one can be chosen.
/// </summary>
public class LevelSelectUI : MonoBehaviour {

    [SerializeField] private Button[] levelButtons;

    private System.Action<object> loadSelect;

    private void Awake() {
        loadSelect = parameter => LoadSelect((int)parameter);
        EventManager.Register(EventID.LoadSelect, loadSelect);
    }

    private void OnDestroy() {
        EventManager.Remove(EventID.LoadSelect, loadSelect);
    }

    private void Start() {
        EventManager.Trigger(EventID.LoadSelectReceive, null);
    }

    private void LoadSelect(int levelUnlock) {
        for (int i = 0; i < levelButtons.Length; i++) {
            levelButtons[i].interactable = i <= levelUnlock;
        }
    }

    // GameManager sets the level's coin range and loads it.
    public void SelectLevel(int level) {
        EventManager.Trigger(EventID.SelectLevel, level);
    }
}
