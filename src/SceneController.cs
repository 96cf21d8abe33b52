/*
 * Runs a loading screen that moves to the scene at sceneBuildIndex in the mode chosen in Start.
 * LoadSceneReal loads in the background with activation held back and reports progress. At 0.9 it
 * either activates on its own or shows the change button. LoadSceneFake counts 0 to 100 over about
 * fakeTimeAmount seconds. It then shows the button or loads the scene directly, calling
 * MyAdvertisement.ShowFullNormal first when the network is reachable. LoadSceneManual is the
 * shared final step and is wired to the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SceneController : MonoBehaviour {

    public int sceneBuildIndex;
    public float fakeTimeAmount;
    public bool useLoadingText;
    public bool useProgressBar;
    public bool changeSceneButton;
    public Text loadingText;
    public Slider progressBar;
    public Button changeButton;
    public LoadSceneMode loadSceneMode;
    private AsyncOperation asyncOperation;

    private void Start() {
        if (useProgressBar) {
            // Both coroutines write values from 0 to 100, hence the maximum of 100; the bar is
            // made non-interactive so the player can't drag it.
            progressBar.transition = Selectable.Transition.None;
            progressBar.interactable = false;
            progressBar.maxValue = 100;
        }

        if (changeSceneButton) {
            changeButton.gameObject.SetActive(false);
            // The button stays hidden until a coroutine decides loading is finished.
            changeButton.onClick.AddListener(LoadSceneManual);
        }

        if (loadSceneMode == LoadSceneMode.LoadSceneFake) {
            StartCoroutine("LoadSceneFake");
        }
        if (loadSceneMode == LoadSceneMode.LoadSceneReal) {
            StartCoroutine("LoadSceneReal");
        }
    }

    public void LoadSceneManual() {
        if (loadSceneMode == LoadSceneMode.LoadSceneReal) {
            // In real mode the scene is already loaded, so this only releases activation; in any
            // other mode it loads the scene synchronously.
            asyncOperation.allowSceneActivation = true;
        } else {
            Application.LoadLevel(sceneBuildIndex);
        }
    }

     IEnumerator LoadSceneReal() {
        asyncOperation = Application.LoadLevelAsync(sceneBuildIndex);
        asyncOperation.allowSceneActivation = false;

        while (!asyncOperation.isDone) {

            if (useProgressBar) {
                // Unity's progress stops at 0.9 while activation is held back, so dividing by 0.9
                // scales it to 100: 0.45 shows 50.
                progressBar.value = (asyncOperation.progress / 0.9f) * 100;
            }
            
            if (useLoadingText) {
                loadingText.text = ((asyncOperation.progress / 0.9f) * 100).ToString();
            }

            // At the 0.9 hold point, the scene waits for the button or activates straight away.
            if (asyncOperation.progress == 0.9f) {
                if (changeSceneButton) {
                    changeButton.gameObject.SetActive(true);
                }
                else asyncOperation.allowSceneActivation = true;
            }
            // Polling once per frame, the loop ends when activation completes and isDone turns
            // true.
            yield return null;
        }
    }

    // Loading -> Hiển thị QC -> Chuyển màn
    IEnumerator LoadSceneFake() {
        int count = 0;
        while (count <= 100) {

            if (useProgressBar) {
                progressBar.value = count;
            }

            if (useLoadingText) {
                loadingText.text = count.ToString() + "%";
            }

            // The count runs 101 steps, each waiting fakeTimeAmount/100. For example, 3 seconds
            // gives 0.03 s per step, about 3.03 s in total.
            yield return new WaitForSeconds(fakeTimeAmount / 100);
            count++;
        }

        if (changeSceneButton) {
            changeButton.gameObject.SetActive(true);
        }else if (Application.internetReachability == NetworkReachability.NotReachable) {
            LoadSceneManual();
        } else {
            MyAdvertisement.ShowFullNormal();
            LoadSceneManual();
        }
    }
}
