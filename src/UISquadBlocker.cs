/*
 * Builds a mask texture over a map and fades a set of sprites in and out. Repaint fills the
 * texture with opaque white, then cuts soft transparent round holes: wide ones at the first and
 * non-hidden map points, narrow ones at hidden points and along the steps between them. It spreads
 * this work over several frames. World positions become pixels through the corner transforms, and
 * where holes overlap the lowest alpha is kept. Separately, Show and Hide fade the tint alpha of
 * every listed sprite, Update advances the fade on real time, and Active is set only when a fade
 * ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISquadBlocker : MonoBehaviour
{
	public bool Active { get; private set; }

    [SerializeField]
    private Texture2D _source;

    [SerializeField]
    private Color _defaultFadeColor = Color.white;

    [SerializeField]
    private float _smallViewportRadius = 0.04f;

    [SerializeField]
    private float _bigViewportRadius = 0.055f;

    [SerializeField]
    private float _fadeTreshold = 0.65f;

    [SerializeField]
    private float _pointsWorldStep = 0.01f;

    [SerializeField]
    private int _repaintFramesDelay = 5;

    [SerializeField]
    private float _fadeTime = 0.5f;

    [SerializeField]
    private Transform _topLeft;
    [SerializeField]
    private Transform _topRight;
    [SerializeField]
    private Transform _bottomLeft;
    [SerializeField]
    private Transform _bottomRight;
    [SerializeField]
    private List<tk2dSprite> _sprites;

    /// <summary>
    /// Hole sizes in pixels; Awake replaces these defaults with the viewport radii times the
    /// texture width.
    /// </summary>
    private int _smallRange = 20;

    private int _bigRange = 40;

    private float _coordsWidth;
    private float _coordsHeight;
    
    private bool _show;

    private bool _hide;

	private float _fadeStarted = 0;

	private float _fadeStartAlpha = 0f;

    /// <summary>
    /// With a 512-pixel texture the default radii give 512*0.04=20.48, stored as 20, and
    /// 512*0.055=28.16, stored as 28. The non-instant Hide fades from the default color's alpha
    /// down to zero, so the blocker ends up hidden after _fadeTime. At least one sprite must be
    /// listed.
    /// </summary>
    private void Awake()
    {
        _smallRange = (int)(_source.width * _smallViewportRadius);
        _bigRange = (int) (_source.width * _bigViewportRadius);

        _coordsWidth = Vector3.Distance(_topLeft.position, _topRight.position);
        _coordsHeight = Vector3.Distance(_topLeft.position, _bottomLeft.position);
        
        SetColor(_defaultFadeColor);
        Hide();
    }

    /// <summary>
    /// Each stage is followed by a wait for end of frame so that one frame does little work. The
    /// pixel array is rebuilt fully opaque, so each call discards earlier holes, and the texture is
    /// written only after every point is stamped.
    /// </summary>
    public System.Collections.IEnumerator Repaint(List<MapPoint> allPoints)
    {
        List<Vector3> smallMapPoints = new List<Vector3>();
        List<Vector3> bigMapPoints = new List<Vector3>();

        int textureWidht = _source.width;
        int textureHeight = _source.height;

        yield return new WaitForEndOfFrame();

        TranslateMapPointsToPositions(allPoints, smallMapPoints, bigMapPoints);
        
        yield return new WaitForEndOfFrame();

        var pixelsArray = new Color[textureWidht * textureHeight];
        for (int i = 0; i < pixelsArray.Length; i++)
        {
            pixelsArray[i].r = 1f;
            pixelsArray[i].g = 1f;
            pixelsArray[i].b = 1f;
            pixelsArray[i].a = 1f;
        }

        yield return new WaitForEndOfFrame();
        
        var bigPoints = WorldToTexture(bigMapPoints, _source);

        yield return new WaitForEndOfFrame();
        
        var smallPoints = WorldToTexture(smallMapPoints, _source);
        
        yield return new WaitForEndOfFrame();
        
        int bigCount = bigPoints.Count;
        int smallCount = smallPoints.Count;

        int totalCount = bigCount + smallCount;
        // Points are stamped in batches of totalCount / _repaintFramesDelay with a wait before
        // each batch. For example, 23 points with delay 5 give batches of 4 and waits at i = 0, 4,
        // …, 20, which is six waits. Fewer points than the delay give batches of 1.
        int operationsBeforeDelay = totalCount/_repaintFramesDelay;
        if (operationsBeforeDelay == 0)
            operationsBeforeDelay = 1;
        for (int i = 0; i < totalCount; i++)
        {
            if (i%operationsBeforeDelay == 0)
                yield return new WaitForEndOfFrame();
            
            if (i < bigCount)
            {
                PushPoint(pixelsArray, bigPoints[i], _bigRange);
            }
            else
            {
                PushPoint(pixelsArray, smallPoints[i - bigCount], _smallRange);
            }
        }


        _source.SetPixels(pixelsArray);
        _source.Apply();
    }
    
	/// <summary>
	/// Requires at least one point. previousCenter is where the next trail of small points starts:
	/// after a hidden point it is that point, so chains of hidden points link up, and after any
	/// other point it returns to allPoints[0]. At index 0 the segment has zero length, so the first
	/// point is added once more, to the list its type selects.
	/// </summary>
	private void TranslateMapPointsToPositions(List<MapPoint> allPoints, List<Vector3> smallMapPoints, List<Vector3> bigMapPoints)
	{
        bigMapPoints.Add(allPoints[0].transform.position);

		var previousCenter = allPoints[0];

		for (int i = 0; i < allPoints.Count; i++)
		{
			var current = allPoints[i];

			var previousPosition = previousCenter.transform.position;

			var currentPosition = current.transform.position;
			var direction = currentPosition - previousPosition;
			var distance = direction.magnitude;
			// Steps are laid from the segment start at multiples of _pointsWorldStep, with j = 0
			// included and the end excluded. For example, a 0.035 segment with step 0.01 gives 3
			// points at 0, 0.01 and 0.02, and the end point itself is then added by the type
			// check.
			var stepsCount = (int)(distance/_pointsWorldStep);
			for (int j = 0; j < stepsCount; j++)
			{
				var nextPosition = previousPosition + direction.normalized*_pointsWorldStep*j;
                smallMapPoints.Add(nextPosition);
			}

			if (current.PointType == PointType.Hidden)
			{
                smallMapPoints.Add(current.transform.position);
				previousCenter = current;
			}
			else
			{
				bigMapPoints.Add(current.transform.position);
				previousCenter = allPoints[0];
			}
		}
	}

	private static Point SearchForClosest(List<Point> smallPoints, Point point)
	{
		Point closestPoint = smallPoints[0];
		float minDistance = point.SqrDistance(closestPoint);

		for (int i = 1; i < smallPoints.Count; i++)
		{
			var distance = smallPoints[i].SqrDistance(point);
			if (distance < minDistance)
			{
				minDistance = distance;
				closestPoint = smallPoints[i];
			}
		}
		return closestPoint;
	}

    /// <summary>
    /// Maps each position by its offset from the bottom-left corner, dividing x by the top edge
    /// length and y by the left edge length measured in Awake, then scaling by texture size. For
    /// example, an x offset of 0.5 on a 2-unit edge of a 512 texture gives pixel 128. The cast
    /// truncates toward zero, and pixels outside the texture are clipped later by PushPoint.
    /// </summary>
    private List<Point> WorldToTexture(List<Vector3> worldPoints, Texture2D texture)
    {
        List<Point> result = new List<Point>();
        int textureWidth = texture.width;
        int textureHeight = texture.height;

        foreach (var point in worldPoints)
        {
            var resultPoint = new Point();
            var local = point - _bottomLeft.position;
            resultPoint.x = (int) (local.x/_coordsWidth*textureWidth);
            resultPoint.y = (int) (local.y/_coordsHeight*textureHeight);
            result.Add(resultPoint);
        }
        return result;
    }

	/// <summary>
	/// Stamps a size-by-size square centred on the point, with offsets starting at -size/2. Pixels
	/// outside the texture are skipped, and only alpha changes, through PickColor with radius
	/// size/2.
	/// </summary>
	private void PushPoint(Color[] colors, Point point, int size)
	{
		var width = _source.width;
		var height = _source.height;

		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				var x = point.x + i - size / 2;
				var y = point.y + j - size / 2;

				if (!IsValidPixel(x, y, width, height))
					continue;

				var color = colors[x + y * width];

				color.a = PickColor(i - size / 2, j - size / 2, size / 2, color.a);

				colors[x + y * width] = color;

			}
		}
	}

    /// <summary>
    /// Returns the alpha for an offset from a hole centre. It is unchanged beyond radius, 0 within
    /// radius*_fadeTreshold, and between them it rises from 0 to 1 along SmoothStep. For example,
    /// with radius 20 and threshold 0.65 the zone is 13, so distance 16.5 gives t=0.5 and alpha
    /// 0.5. Keeping the smaller of the new and existing values lets overlapping holes merge.
    /// </summary>
    private float PickColor(int x, int y, int radius, float existing)
    {
        float zoneRadius = radius*_fadeTreshold;

        float distance = Mathf.Sqrt(x*x + y*y);

        if (distance > radius)
            return existing;

        if (distance < zoneRadius)
            return 0;

        var t = (radius - distance) / (radius - zoneRadius);
		var smooth = Mathf.SmoothStep(0, 1, 1 - t);
        
		if (smooth < existing)
			return smooth;

        return existing;
    }

    private bool IsValidPixel(int x, int y, int width, int height)
    {
        if (x < 0)
            return false;
        if (y < 0)
            return false;
        if (x >= width)
            return false;
        if (y >= height)
            return false;

        return true;
    }

    private void SetColor(Color color)
    {
        foreach (var sprite in _sprites)
        {
            sprite.color = color;
        }
    }

    /// <summary>
    /// A non-instant fade starts from the first sprite's current alpha, so reversing halfway
    /// continues from where it is. Clearing the other flag stops any fade in progress.
    /// </summary>
    public void Show(bool instant = false)
    {
        _hide = false;
        if (!instant)
        {
			_show = true;
            _fadeStarted = Time.realtimeSinceStartup;
            _fadeStartAlpha = _sprites[0].color.a;
        }
        else
        {
            SetColor(_defaultFadeColor);
            Active = true;
        }
    }
    public void Hide(bool instant = false)
    {
        _show = false;
        if (!instant)
        {
			_hide = true;
            _fadeStarted = Time.realtimeSinceStartup;
            _fadeStartAlpha = _sprites[0].color.a;   
        }
        else
        {
            SetColor(new Color(0,0,0,0));
            Active = false;
        }
    }

    /// <summary>
    /// Progress is elapsed real time divided by _fadeTime. Showing eases alpha from the start value
    /// to the default color's alpha, and hiding eases it from the start value to 0. When the time
    /// is up, the final color and Active are set.
    /// </summary>
    void Update()
    {
        if (_show)
        {
            if (Time.realtimeSinceStartup < _fadeStarted+_fadeTime)
            {
                float progress = (Time.realtimeSinceStartup - _fadeStarted) / _fadeTime;
				var a = Mathf.SmoothStep(_fadeStartAlpha, _defaultFadeColor.a, progress);
                
				var color = new Color(_defaultFadeColor.r, _defaultFadeColor.g, _defaultFadeColor.b, a);

                SetColor(color);
            }
            else
            {
                _show = false;
                SetColor(_defaultFadeColor);
                Active = true;
            }
        }
        else if(_hide)
        {
            if (Time.realtimeSinceStartup < _fadeStarted + _fadeTime)
            {
                float progress = (Time.realtimeSinceStartup - _fadeStarted) / _fadeTime;
                var a = Mathf.SmoothStep(0, _fadeStartAlpha, (1-progress));

                var color = new Color(_defaultFadeColor.r, _defaultFadeColor.g, _defaultFadeColor.b, a);

                SetColor(color);
            }
            else
            {
                _hide = false;
                SetColor(new Color(0, 0, 0, 0));
                Active = false;
            }
        }
    }

    private struct Point
    {
        public int x;
        public int y;

        public float Distance(Point other)
        {
            return Mathf.Sqrt(SqrDistance(other));
        }

        public float SqrDistance(Point other)
        {
            return (x - other.x) * (x - other.x) + (y - other.y) * (y - other.y);
        }
    }
}
