/*
 * Measures frame rate by counting frames over windows of at least m_refreshTime seconds and
 * exposes the last window's average through a static Instance set in Awake.
 */
using UnityEngine;

public class FrameRateController : MonoBehaviour {
    public float m_refreshTime = 0.5f;

    private int m_frameCounter = 0;
    private float m_timeCounter = 0.0f;
    private float m_lastFramerate = 0.0f;

    private static FrameRateController instance;

    public static FrameRateController Instance {
        get { return FrameRateController.instance; }
    }

    void Awake() {
        FrameRateController.instance = this;
    }

    public float CurrentFrameRate { get { return m_lastFramerate; } }

    void Update() {
        // A window closes on the first Update after its time reaches m_refreshTime, and that frame
        // isn't counted; e.g. 30 frames summing to 0.51 s give about 58.8 fps. Until the first
        // window closes, CurrentFrameRate is 0.
        if (m_timeCounter < m_refreshTime) {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else {
            //This code will break if you set your m_refreshTime to 0, which makes no sense.
            m_lastFramerate = (float)m_frameCounter / m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
        }
    }
}
