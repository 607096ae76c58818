/*
 * On each enable, sets every target object active when PatternSystem.instance's current theme id
 * appears in the configured list, and inactive otherwise. Without a PatternSystem instance,
 * nothing changes.
 */
using UnityEngine;

public class EnableDependingOnTheme : MonoBehaviour
{
	[SerializeField]
	private GameObject[] targetObjects;
	[SerializeField]
	private int[] themesWhereTargetsWillBeEnabled;

    private void OnEnable()
    {
		if (PatternSystem.instance == null) {
			return;
		}

        var themeToEnableIndex = 0;

        for ( ; themeToEnableIndex < themesWhereTargetsWillBeEnabled.Length; themeToEnableIndex++)
        {
            if (themesWhereTargetsWillBeEnabled[themeToEnableIndex] == PatternSystem.instance.CurrentThemeId)
            {
                break;
            }
        }

        // The loop ends at Length only when no entry matched. For example, list {2, 5} with theme
        // 5 stops at index 1, so the targets are enabled.
        enableObejctsIf(themeToEnableIndex < themesWhereTargetsWillBeEnabled.Length);

    }

	private void enableObejctsIf(bool condition)
    {
        for (int i = 0; i < targetObjects.Length; i++)
        {
            targetObjects[i].SetActive(condition);
        }
    }
}
