/*
 * Spawns floating text or number labels over target transforms and animates each with one of
 * several animation clips. PopupString creates a PopupBinding, which clones the label template
 * under the target, plays the chosen clip and returns the label to the pool when the clip ends.
 * The caller's coroutine waits until the binding's Lock clears after one clip length. GetClipName
 * spreads popups on the same target across the clips, and Update prunes bindings whose animation
 * has finished. Instance is assigned in Awake, so use it only after that.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class PopupManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _stringOriginal;

    [SerializeField]
    private UnityEngine.Camera _guiCamera;
    [SerializeField]
    private UnityEngine.Camera _gameCamera;

    [SerializeField]
    private float _initialScale = 1.0f;
    [SerializeField]
    private float _maxumimScale = 1.0f;

    [SerializeField]
    private GameObject _popupParentTransform;

    [SerializeField]
    private float _scaleInStartTime = 0.1f;
    [SerializeField]
    private float _scaleInTime = 1.0f;
    [SerializeField]
    private float _scaleStableTime = 0.5f;
    [SerializeField]
    private float _scaleOutTime = 1.0f;

    [SerializeField]
    private float _lifeTime = 3.0f;

    [SerializeField]
    private float _fadeInTime = 0.2f;
    [SerializeField]
    private float _fadeOutTime = 0.2f;

    [SerializeField]
    private float _scaleSpeed = 1.5f;
    [SerializeField]
    private float _baseSpeed = 1.0f;

    [SerializeField]
    private float _refreshTime = 0.5f;

    [SerializeField]
    private float _lockTime = 1.0f;

    [SerializeField]
    private Vector3 _initialOffset = new Vector3(0f, 0.04f, 0f);

    [SerializeField]
    private List<AnimationClip> _clips = new List<AnimationClip>();

    /// <summary>
    /// Registered popups: GetClipName counts them per target and clip, and Update removes those no
    /// longer Alive.
    /// </summary>
    private List<PopupBinding> _existingBindings = new List<PopupBinding>();    

    public static PopupManager Instance = null;
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// One popup label. Lock stays true from creation until one clip length has passed, and Alive
    /// stays true until the label is back in the pool.
    /// </summary>
    private class PopupBinding
    {
        private int _numeric;
        private PopupManager _manager;
        
        private UILabel _label;

        private float _spawnTime;
        private float _lifeTime;
        private float _scaleInBeginTime;
        private float _scaleInFinishTime;
        private float _scaleOutBeginTime;
        private float _scaleOutFinishTime;

        private Animation _animation;

        public Transform Parent
        {
            get;
            private set;
        }

        public Color Color
        {
            get;
            private set;
        }

        public bool Lock
        {
            get;
            private set;
        }

        public bool Alive
        {
            get;
            private set;
        }

        public string ClipName
        {
            get;
            private set;
        }

        public PopupBinding(string text, Transform target, Color color, PopupManager manager, string clipName)
            : this(target, color, manager, clipName)
        {
            Pop(text);
        }

        public PopupBinding(int numeric, Transform target, Color color, PopupManager manager, string clipName)
            : this(target, color, manager, clipName)
        {
            Pop(numeric);
        }

        Vector3 _offset = Vector3.zero;

        private PopupBinding(Transform target, Color color, PopupManager manager, string clipName)
        {
            Alive = true;
            Lock = true;

            Parent = target;
            Color = color;
            ClipName = clipName;

            _manager = manager;

            _label = NGUITools.AddChild(target.gameObject, _manager._stringOriginal).GetComponent<UILabel>();
            _label.depth = 50;

            _offset = _manager._initialOffset;

            _spawnTime = Time.time;
            _lifeTime = _manager._lifeTime;
            _scaleInBeginTime = _manager._scaleInStartTime;
            _scaleInFinishTime = _scaleInBeginTime + _manager._scaleInTime;
            // Scale-out timing is measured from the scale-in duration plus the stable time, not
            // from the scale-in start; with defaults 0.1, 1.0, 0.5 and 1.0, scale-in ends at 1.1,
            // scale-out begins at 1.5 and ends at 2.5.
            _scaleOutBeginTime = _manager._scaleInTime + _manager._scaleStableTime;
            _scaleOutFinishTime = _scaleOutBeginTime + _manager._scaleOutTime;

            // The coroutine runs on the label's own component, so it lives with the label rather
            // than with the manager.
            _label.StartCoroutine(StartAnimation());
        }

        private void Pop(string text)
        {
            _label.text = text;
            _label.color = Color;
        }

        /// <summary>
        /// Adds to a running total, so Pop(5) then Pop(3) shows "8"; the invariant culture keeps
        /// number formatting independent of the player's locale.
        /// </summary>
        public void Pop(int numeric)
        {
            _numeric += numeric;
            _label.color = Color;
            _label.text = _numeric.ToString(CultureInfo.InvariantCulture);
        }

        private IEnumerator StartAnimation()
        {
            var anim = _label.gameObject.GetComponent<Animation>();
            var clip = anim[ClipName];
            // Speed is the inverse of the time scale to offset game speed; a time scale of 2 gives
            // a clip speed of 0.5.
            clip.speed = 1f/Time.timeScale;
            anim.Play(ClipName);
            // Lock is released after one clip length, then the loop waits for the clip to actually
            // stop before pooling the label.
            yield return new WaitForSeconds(clip.length);
            Lock = false;
            while (anim.IsPlaying(ClipName))
            {
                yield return null;
            }

            // The label is pooled rather than destroyed; the reference is cleared and Alive set
            // false so Update drops the binding.
            Pool.ReturnToPool(_label.gameObject);

            _label = null;
            Alive = false;
        }
    }

    /// <summary>
    /// Callers yield on this to wait until the popup unlocks. The binding is added to the list
    /// after its clip is chosen, so the choice does not count the new popup itself.
    /// </summary>
    public IEnumerator PopupString(string text, Transform target, Color color)
    {
        string clipName = GetClipName(target);
        var binding = new PopupBinding(text, target, color, this, clipName);

        _existingBindings.Add(binding);

        while (binding.Lock)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Picks the clip least used by popups on the same target, starting from the first clip. LINQ
    /// evaluates lazily and the filter captures clip, so each candidate is compared against the
    /// current pick. With counts A=2, B=1, C=0, B replaces A and then C replaces B, giving C; ties
    /// keep the earlier clip. _clips must not be empty.
    /// </summary>
    private string GetClipName(Transform target)
    {
        var parentBindings = _existingBindings.Where(x => x.Parent == target).ToList();
        var clip = _clips[0];
        foreach (var n in _clips.Where(n => parentBindings.Count(x => x.ClipName == n.name) < parentBindings.Count(x => x.ClipName == clip.name)))
        {
            clip = n;
        }
        return clip.name;
    }

    public IEnumerator PopupString(int numeric, Transform target, Color color)
    {
        string clipName = GetClipName(target);
        var binding = new PopupBinding(numeric, target, color, this, clipName);

        _existingBindings.Add(binding);

        while (binding.Lock)
        {
            yield return null;
        }
    }

    private void Update()
    {
        // After RemoveAt the next element shifts into index i, so i is decremented to avoid
        // skipping it.
        for (var i = 0; i < _existingBindings.Count; i++)
        {
            if (_existingBindings == null) continue;
            if (_existingBindings[i].Alive) continue;
            _existingBindings.RemoveAt(i);
            i--;
        }
    }
}
