/*
 * Shows one HUD icon per splasher. It stays hidden until Appear enables its sprite and animator
 * and plays its first tween; SetState then plays a transition clip or an idle clip for each state.
 * While the state is NotSaved, LateUpdate re-applies reskinSprite after animation each frame, so
 * that sprite takes precedence over the one the animator sets.
 */
using UnityEngine;

public class SplasherIcon : MonoBehaviour {
    public Sprite reskinSprite;

    private SpriteRenderer spriteRenderer;
    private Animator anim;
    private SplasherState state = SplasherState.NotSaved;

    void Start () {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        anim = GetComponent<Animator>();
        spriteRenderer.enabled = false;
        anim.enabled = false;
    }

    public void Appear() {
        spriteRenderer.enabled = true;
        anim.enabled = true;
        GetComponent<HOTweenComponent>().generatedTweeners[0].Play();
    }

    public void SetState(SplasherState s, bool transition) {
        state = s;
        switch (state) {
            case SplasherState.Saved:
                anim.Play(transition ? "Validation" : "SavedIdle");
                break;
            case SplasherState.NotSaved:
                anim.Play(transition ? "Init" : "NotSavedIdle");
                break;
            case SplasherState.AlreadySaved:
                anim.Play(transition ? "InitAlready" : "AlreadyIdle");
                break;
            case SplasherState.Dead:
                anim.Play(transition ? "Death" : "DeadIdle");
                break;
        }
    }

    void LateUpdate() {
        if (state == SplasherState.NotSaved) {
            spriteRenderer.sprite = reskinSprite;
        }
    }

    void SetSortingOrder(int order) {
        spriteRenderer.sortingOrder = order;
    }
}
