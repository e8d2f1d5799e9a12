/*
 * Scene singleton that shows one tutorial step at a time by firing Display on every animator whose
 * entry matches the current type, and FadeOut on them when the step completes. Start shows the
 * first list entry. CompleteTutorial loads build index 2 through GameManager and records
 * TutorialComplete in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialLevel : MonoBehaviour
{
    public static TutorialLevel instance;

    private TutorialStepType _currentStep;

    [SerializeField] private List<TutorialStep> tutorialSteps = new();

    
    [System.Serializable]
    public struct TutorialStep
    {
        public TutorialStepType type;
        public Animator animator;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            return;
        }
        
        Destroy(gameObject);
    }

    private void Start()
    {
        // Needs at least one entry; indexing an empty list throws here.
        _currentStep = tutorialSteps[0].type;
        ShowTutorialStep(_currentStep);
    }

    public void ShowTutorialStep(TutorialStepType stepType)
    {
        _currentStep = stepType;
        // Several entries may share a type, and every one of them displays.
        tutorialSteps.ForEach(step =>
        {
            if(step.type != _currentStep) return;

            step.animator.SetTrigger("Display");
        });
    }

    public void CompleteTutorialStep()
    {
        tutorialSteps.ForEach(step =>
        {
            if(step.type != _currentStep) return;

            step.animator.SetTrigger("FadeOut");
        });
        
        // With None current, a second CompleteTutorialStep fades nothing until ShowTutorialStep
        // sets a new step.
        _currentStep = TutorialStepType.None;
    }

    public void CompleteTutorial()
    {
        GameManager.instance.SwitchToLevel(2);
        PlayerPrefs.SetInt("TutorialComplete", 1);
    }
}
