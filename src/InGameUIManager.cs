/*
 * Scene singleton for the in-game HUD. Every frame it shows the slow-time indicator whenever the
 * game's TimeScale is below 1. ShowTip opens the tip panel and starts a countdown. When the
 * countdown ends, Update calls HideTip, which plays a fade and turns the panel off after the
 * animation's length unless a newer tip has arrived.
 */
using TMPro;
using UnityEngine;

public class InGameUIManager : MonoBehaviour
{
    public static InGameUIManager instance { get; private set; }

    [Header("Tips")]
    [SerializeField] private GameObject tipPanel;
    [SerializeField] private Animator tipAnimator;
    [SerializeField] private TextMeshProUGUI tipTitle;
    [SerializeField] private TextMeshProUGUI tipText;
    [SerializeField] private float tipDuration = 2f;

    [Header("Indicators")]
    [SerializeField] private GameObject timeSlowIndicator;

    private float _tipTimer;
    private bool _tipHiding;
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            return;
        }
        
        Destroy(gameObject);
    }

    private void Update()
    {
        timeSlowIndicator.SetActive(GameManager.instance.TimeScale < 1);

        if (_tipTimer > 0)
        {
            _tipTimer -= Time.deltaTime;
        }
        else if (_tipTimer <= 0 && tipPanel.activeSelf && !_tipHiding)
        {
            HideTip();
        }
    }

    public void ShowTip(string title, string text)
    {
        tipPanel.SetActive(true);
        _tipTimer = tipDuration;
        // Clearing the flag cancels the deactivation that an earlier HideTip has scheduled.
        _tipHiding = false;
        tipAnimator.SetTrigger("Display");
        tipTitle.text = title;
        tipText.text = "tip - " + text;
    }

    public void HideTip()
    {
        tipAnimator.SetTrigger("FadeOut");
        _tipHiding = true;
        // The flag is checked again when the delay ends, so a ShowTip call made during the fade
        // keeps the panel visible.
        this.Invoke(() => { if (_tipHiding) tipPanel.SetActive(false); }, tipAnimator.GetCurrentAnimatorStateInfo(0).length);
        _tipTimer = 0;
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
