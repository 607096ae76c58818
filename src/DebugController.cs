/*
 * Debug-menu actions: show the current localization language in a label, open an ad mediation test
 * suite, delete every PlayerPrefs key, step to the next language, and reload the first scene in
 * the build.
 */
using UnityEngine;
using I2.Loc;
using AlleTro;
using UnityEngine.SceneManagement;

public class DebugController : MonoBehaviour {
    [SerializeField]
    private UILabel currentLanguageLabel;

    void Start() {
        currentLanguageLabel.text = LocalizationManager.CurrentLanguage;
    }

    public void OpenAdTest() {
        Bridge.showMediationTestSuiteHeyzapAds();
    }

    public void ResetData() {
        PlayerPrefs.DeleteAll();
    }

    public void ChangeLanguage() {
        var languages = LocalizationManager.GetAllLanguages();
        // After the last language this wraps to index 0; a current language missing from the list
        // gives IndexOf -1, which also lands on 0.
        var nextLangIndex = (languages.IndexOf(LocalizationManager.CurrentLanguage) + 1) % languages.Count;
        LocalizationManager.CurrentLanguage = languages[nextLangIndex];
        currentLanguageLabel.text = LocalizationManager.CurrentLanguage;
    }

    public void Reload() {
        SceneManager.LoadScene(0);
    }
}
