/*
 * Debug overlay that records item pattern indexes from PatternSystem as they change once loading
 * completes, and draws the first two near the bottom-left of the screen. patternIndexes keeps up
 * to four successive distinct indexes, with -2 marking an empty slot; slots fill left to right,
 * and once all four are full the array shifts left each time a new index appears.
 */
using UnityEngine;

public class ItemPatternDisplay : MonoBehaviour
{

    private int[] patternIndexes;

    void Awake()
    {
        this.patternIndexes = new int[4];
        for (int i = 0; i < this.patternIndexes.Length; i++)
            this.patternIndexes[i] = -2;
    }

    void Update()
    {
        if (PatternSystem.instance.GetLoadingComplete())
        {
            for (int i = 0; i < patternIndexes.Length; i++)
            {
                if (this.patternIndexes[i] == -2)
                {
                    // A slot fills only when the slot before it holds a different index, so in one
                    // frame only one new slot fills; e.g. index 5 then 7 on later frames gives [5,
                    // 7, -2, -2].
                    if (i == 0 || (this.patternIndexes[i - 1] != -2 && this.patternIndexes[i - 1] != PatternSystem.instance.CurrentItemPatternIndex))
                        this.patternIndexes[i] = PatternSystem.instance.CurrentItemPatternIndex;
                }
            }

            // With all four slots full, a changed index drops the oldest: [1, 2, 3, 4] and index 5
            // become [2, 3, 4, 5].
            if (this.patternIndexes[3] != -2 && this.patternIndexes[3] != PatternSystem.instance.CurrentItemPatternIndex)
            {
                for (int i = 0; i < this.patternIndexes.Length - 1; i++)
                    this.patternIndexes[i] = this.patternIndexes[i + 1];

                this.patternIndexes[3] = PatternSystem.instance.CurrentItemPatternIndex;
            }
        }
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();
        Rect rect = new Rect(0, h - h * 4 / 100, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        // Only the first two slots are printed; an unfilled slot prints as -2.
        string text = string.Format("Current Pattern: {0:0.}\nNextPattern: {1:0.}", this.patternIndexes[0], this.patternIndexes[1]);
        GUI.Label(rect, text, style);
    }
}
