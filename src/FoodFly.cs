/*
 * Moves one food object across the screen with HOTween and reports through onFlyComplete when its
 * movement ends. StartFlying with a move parameter enables the collider, shows the art and
 * animators again, and places the food at its start point. It then picks one of three motions: a
 * straight line to the end point, a curved path over a named point list at one duration, or
 * point-by-point tweens with their own duration, delay and ease. HitNonMouthCollider replaces any
 * running tween with a half-second knock-away. Each of these motions calls Finish at its end,
 * which clears isFlying.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class FoodFly: MonoBehaviour {
    public delegate void OnFlyComplete(GameObject fly);

    public OnFlyComplete onFlyComplete;

    public bool isFlying;
    // Use this for initialization
    void Start() {
    }

    [HideInInspector]
    public FeedData feedData;

    public void StartFlying(FeedData.MoveParam inParam) {
        // Overwrites moveParam on the assigned feedData before the flight reads it.
        feedData.moveParam = inParam;

        if (collider != null)
            collider.enabled = true;

        StartFlying();
    }

    public void Finish() {
        isFlying = false;
        if (onFlyComplete != null) {
            onFlyComplete(gameObject);
        }
    }

    public Vector3[] _tweenPath;
    
    public PathSpeed _tweenSpeed;

    void StartFlying() {
        isFlying = true;

        // Kills any tween still running on this transform so it does not keep its old motion.
        HOTween.Kill(transform);

        // Animators are collected including inactive children, so Hide and Reveal can toggle all
        // of them.
        _animatorList = new List<Animator>(gameObject.GetComponentsInChildren<Animator>(true));

        Reveal();

        transform.localPosition = new Vector3(feedData.moveParam.StartX, feedData.moveParam.StartY, 0);

        // A missing path name, or a name with no point list, falls back to the straight flight.
        if (feedData.path == null || feedData.path.Length == 0) {
            FlyLinear();
        }
        else {
            _tweenPath = FoodPathData.Instance.GetPathByName(feedData.path);

            _tweenSpeed = FoodPathData.Instance.GetPathSpeedByName(feedData.path);

            EaseType easeType = FoodPathData.Instance.GetEaseTypeByName(feedData.path);

            if (_tweenPath == null) {
                FlyLinear();
            }
            else {
                if (_tweenSpeed == null) {
                    // Duration is divided by the global food speed factor; for example, Duration 4
                    // with factor 2 flies the curve in 2 seconds.
                    HOTween.To(transform, 
                        feedData.moveParam.Duration / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor, 
                        new TweenParms()
                        .Prop("localPosition", new PlugVector3Path(_tweenPath, EaseType.Linear, true, PathType.Curved))
                        .OnComplete(Finish)
                        .UpdateType(UpdateType.FixedUpdate)
                        .Ease(easeType));
                    }
                else {
                    // Starts at -1 because TweenNextPathWithSpeed increments before reading.
                    _currentPathIndex = -1;
                    TweenNextPathWithSpeed();
                    }
            }
        }

        // Fly sounds play only when no press menu is open; a Bomb function in either field takes
        // precedence over ChangeFoodProg, which takes precedence over GrowBody.
        if (PressMenuController.Instance.menuType == PressMenuController.EMenuType.None) {
            if ((feedData.function != null && string.Compare(feedData.function, "Bomb") == 0) ||
                (feedData.function2 != null && string.Compare(feedData.function2, "Bomb") == 0)) {
                AudioManager.Instance.PlayNonInterrupt(AudioManager.ESFXType.BombFly);
            }
            else if ((feedData.function != null && string.Compare(feedData.function, "ChangeFoodProg") == 0) ||
                (feedData.function2 != null && string.Compare(feedData.function2, "ChangeFoodProg") == 0)) {
                AudioManager.Instance.Play(AudioManager.ESFXType.StarFly, false);
            }
            else if ((feedData.function != null && string.Compare(feedData.function, "GrowBody") == 0) ||
                (feedData.function2 != null && string.Compare(feedData.function2, "GrowBody") == 0)) {
                AudioManager.Instance.Play(AudioManager.ESFXType.PowerFly, false);
            }
        }
    }

    public int _currentPathIndex;

    void TweenNextPathWithSpeed() {
        // Example: with three points, the tweens go to indices 0, 1 and 2, and the fourth call
        // finishes; the speed list must have an entry for each point.
        if (++_currentPathIndex >= _tweenPath.Length) {
            Finish();
            return;
        }

        PathSpeedElement speedElement = _tweenSpeed.speed[_currentPathIndex];
        // Each segment's tween calls this method again on completion, chaining the whole path.
        HOTween.To(transform, speedElement.duration / GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodSpeedFactor, 
            new TweenParms()
            .Prop("localPosition", _tweenPath[_currentPathIndex], false)
            .OnComplete(TweenNextPathWithSpeed)
            .Delay(speedElement.delay)
            .UpdateType(UpdateType.FixedUpdate)
            .Ease(speedElement.easetype));
    }

    public void HitNonMouthCollider() {
        if (PressMenuController.Instance.menuType != PressMenuController.EMenuType.None) {
            return;
        }

        AudioManager.Instance.Play(AudioManager.ESFXType.FoodHitBody, false);

        HeadController.EMoveState moveState = HeadController.Instance.moveState;

        Vector3 tarVec3 = Vector3.zero;
        switch (moveState) {
            case HeadController.EMoveState.UP:
                // The offset is relative to the current position: 500 units to the left, plus 500
                // up or down following the head's move state.
                tarVec3 = new Vector3(-500, 500, 0);
                break;
            case HeadController.EMoveState.DOWN:
                tarVec3 = new Vector3(-500, -500, 0);
                break;
            case HeadController.EMoveState.NONE:
                tarVec3 = new Vector3(-500, 0, 0);
                break;
        }

        HOTween.Kill(transform);
        HOTween.To(transform, .5f,
            new TweenParms()
            .Prop("localPosition", tarVec3, true)
            .OnComplete(Finish)
            .UpdateType(UpdateType.FixedUpdate)
            .Ease(EaseType.Linear));
    }

    void FlyLinear() {
        HOTween.Kill(transform);
        HOTween.To(transform, feedData.moveParam.Duration,
            new TweenParms()
            .Prop("localPosition", new Vector3(feedData.moveParam.EndX, feedData.moveParam.EndY, 0))
            .OnComplete(Finish)
            .UpdateType(UpdateType.FixedUpdate)
            .Ease(EaseType.Linear));
    }

    public List<Animator> _animatorList = new List<Animator>();

    /// <summary>
    /// 隱藏所有美術跟特效
    /// </summary>
    public void Hide() {
        // Affects only the animators gathered by the last StartFlying.
        foreach (var animator in _animatorList) {
            animator.enabled = false;
        }

        // Deactivates direct children only.
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 顯示所有美術跟特效
    /// </summary>
    public void Reveal() {
        foreach (var animator in _animatorList) {
            animator.enabled = true;
        }

        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
