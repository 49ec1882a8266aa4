/*
 * Spawns decorative pieces around a camera target from pooled copies of the config's sample
 * prefabs, and returns them to the pool once they drift out of view. Init looks up the emitter
 * config for a background type, tears down any previous pool and coroutines, then rebuilds the
 * pool and starts two loops. Emitter places a new piece on the edge of the visible circle at
 * random intervals. Deletter checks once per second and despawns pieces that are old enough and
 * farther than VisibleRadius from the target. _pieces is the list of live pieces that both loops,
 * FillArea and BornPosition's spacing check all read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Assets.Game.Scripts.Services;

public class BackgroundEmitter : MonoBehaviour
{
    [SerializeField]
    private Transform _cameraTarget;

    [SerializeField]
    private Transform[] _layers;

    /// <summary>
    /// Indexed in parallel with _layers, so it needs at least as many entries. Emit uses 1 minus
    /// the value as a depth factor: a coefficient of 0.5 halves speed and quarters scale.
    /// </summary>
    [SerializeField]
    private float[] _layersZCoef;

    [SerializeField, Range(10, 50)]
    private float _visibleRadius = 25;

    [SerializeField]
    private int _poolAllocateCount = 10;

    /// <summary>
    /// When set, positions within one unit of the world origin are skipped. BornPosition returns
    /// the zero vector when it finds no spot, so failed picks are dropped as well.
    /// </summary>
    [SerializeField]
    private bool _cutCloseDistance;

    private List<BackgroundPiece> _pieces = new List<BackgroundPiece>(30);
    /// <summary>
    /// Per sample index, every object the pool created; _poolStash holds the inactive subset that
    /// is free to spawn.
    /// </summary>
    private List<GameObject>[] _poolInstances;
    private List<GameObject>[] _poolStash;
    private Transform _poolStorage;
    private BackgroundEmitterConfig _currentBackgroundConfig; 
    private bool _working;
    private bool _first = true;

    /// <summary>
    /// Scaled by the current config, so Init must have run; with the default 25 and a scale of 2
    /// the radius is 50.
    /// </summary>
    public float VisibleRadius { get { return _visibleRadius * _currentBackgroundConfig.VisibleRadiusScale; } }

    /// <summary>
    /// Can be called again to switch background type: StopWorking destroys the old pool first, so
    /// copies of the previous samples are not reused.
    /// </summary>
    public void Init(GameBackgroundSettingInfo.BackgroundType backgroundType)
    {
        StopWorking();

        var backgroundConfig = ServicesLocator.GameStorageService.GameSettings.GetContainer<GameBackgroundsSettingsContainer>().BackgroundConfigs
            .Find(config => config.Type == backgroundType);

        Assert.Test(backgroundConfig != null, "Can't find background info with type: " + backgroundType);

        _currentBackgroundConfig = backgroundConfig.EmmiterConfig;

        Assert.Test(_currentBackgroundConfig.Samples.Length > 0, "Background config must have a least one sample!");

        // Falls back to the main camera only when no target was assigned in the inspector.
        if (_cameraTarget == null)
        {
            _cameraTarget = Camera.main.transform;
        }

        StartWorking();
    }

    /// <summary>
    /// Fills the whole visible disc at once rather than only its edge. count is the number of
    /// attempts, so fewer pieces appear when positions are cut.
    /// </summary>
    public void FillArea(int count = 15)
    {
        while (count-- > 0)
        {
            var pos = BornPosition(true);

            if (pos.sqrMagnitude > 1 || !_cutCloseDistance)
            {
                Emit(pos);
            }
        }
    }

    /// <summary>
    /// Takes a free pooled object of the requested sample, or of any sample when that one is used
    /// up. Returns null when the pool is empty or not built. An out-of-range variant, including the
    /// default -1, picks a random sample.
    /// </summary>
    public GameObject Emit(Vector3 pos, int variant = -1)
    {
        if (variant < 0 || variant >= _currentBackgroundConfig.Samples.Length)
            variant = Random.Range(0, _currentBackgroundConfig.Samples.Length);

        var result = Spawn(variant, true);

        if (result != null)
        {
            // The integer form of Random.Range excludes the upper bound, so layerNum covers every
            // layer index.
            var layerNum = Random.Range(0, _layers.Length);
            var zCoef = 1f - _layersZCoef[layerNum];

            Transform tr = result.transform;
            BackgroundPiece piece = tr.GetComponent<BackgroundPiece>();

            tr.position = pos;
            tr.SetParent(_layers[layerNum]);

            piece.speed = zCoef * Random.Range(_currentBackgroundConfig.SpeedRangeFromTo.x, _currentBackgroundConfig.SpeedRangeFromTo.y);
            _pieces.Add(piece);

            // Scale starts from the current x scale, which Despawn resets to the sample's scale,
            // so reuse does not compound it. Example: an x scale of 1, zCoef 0.8 and a random
            // factor of 1.5 give 1 × 0.64 × 1.5 = 0.96 on all axes.
            tr.localScale = tr.localScale.x * Vector3.one * zCoef * zCoef * Random.Range
            (
                _currentBackgroundConfig.ScaleRangeFromTo.x,
                _currentBackgroundConfig.ScaleRangeFromTo.y
            );

            // Casting through Vector2 zeroes the local z, so the piece sits at its layer's depth.
            tr.localPosition = (Vector2)tr.localPosition;
            tr.Rotate(0, 0, Random.Range(-_currentBackgroundConfig.RotationRange, _currentBackgroundConfig.RotationRange));

            var mob = result.GetComponent<BackgroundMob>();
            var renderer = result.GetComponent<SpriteRenderer>();

            if (renderer != null)
            {
                Color col = Color.white;
                // Plain pieces get a random alpha between 0.3 and 0.8; pieces with a BackgroundMob
                // keep white's alpha of 1.
                col.a = mob == null ? Random.Range(0.3f, 0.8f) : col.a;

                // Each channel is darkened from white by a random share of ColorRange. With the
                // config's default grey range of 0.5, a channel lands between 0.5 and 1.
                renderer.color = new Color
                (
                    col.r - Random.value * _currentBackgroundConfig.ColorRange.r,
                    col.g - Random.value * _currentBackgroundConfig.ColorRange.g,
                    col.b - Random.value * _currentBackgroundConfig.ColorRange.b,
                    col.a
                );
            }

            if (mob != null)
            {
                mob.OnBorn();
            }

        }

        return result;
    }

    /// <summary>
    /// InitPool must come before the coroutines, because Emitter calls Emit straight away and Spawn
    /// returns null while there is no stash.
    /// </summary>
    private void StartWorking()
    {
        _working = true;

        InitPool();
        StartCoroutine(Emitter());
        StartCoroutine(Deletter());
    }

    /// <summary>
    /// Stops the emitter and deleter loops, destroys every pooled object, including ones in use,
    /// and the storage; the pieces list is replaced because its entries are now destroyed.
    /// </summary>
    private void StopWorking()
    {
        if (_working)
        {
            _working = false;
            StopAllCoroutines();

            var _del = _poolInstances;
            // Both fields are nulled before destroying, so Spawn and Despawn return early instead
            // of using the old pool.
            _poolInstances = _poolStash = null;

            foreach (var sampleInstances in _del)
            {
                foreach (var go in sampleInstances)
                {
                    Destroy(go);
                }
            }

            Destroy(_poolStorage.gameObject);
            _poolStorage = null;

            _pieces = new List<BackgroundPiece>(30);
        }
    }

    /// <summary>
    /// The wait is clamped to at least 0.01 seconds, so a configured interval of 0 or below still
    /// gives a positive delay.
    /// </summary>
    IEnumerator Emitter()
    {
        while (_working)
        {
            Vector3 pos = BornPosition();

            if (pos.sqrMagnitude > 1 || !_cutCloseDistance)
            {
                Emit(pos);
            }

            yield return new WaitForSeconds(Mathf.Max(0.01f, 
                Random.Range(_currentBackgroundConfig.EmitIntervalFromTo.x, _currentBackgroundConfig.EmitIntervalFromTo.y)));
        }

        yield break;
    }

    /// <summary>
    /// Distance is measured in x and y only. Removal happens in a second pass because _pieces
    /// cannot be changed while it is being enumerated.
    /// </summary>
    IEnumerator Deletter()
    {
        while (_working)
        {
            yield return new WaitForSeconds(1f);

            List<BackgroundPiece> _toDel = new List<BackgroundPiece>(10);

            foreach (var item in _pieces)
            {
                if (item.CanBeCleared())
                {
                    if (((Vector2)(item.transform.position - _cameraTarget.position)).sqrMagnitude > VisibleRadius * VisibleRadius) 
                    {
                        _toDel.Add(item);
                    }
                }
            }

            foreach (var item in _toDel)
            {
                _pieces.Remove(item);
                Despawn(item.gameObject);
            }
            
        }
    }

    /// <summary>
    /// Tries up to ten random directions and returns the first point that is not within
    /// MinDistanceOnEmit, in x and y, of a live piece. With x = sin and y = cos, angles from 45 to
    /// 270 degrees cover the right side, the bottom and the left side, leaving out the arc from
    /// straight left over the top to the upper-right diagonal. insideArea picks a random distance
    /// up to the radius; otherwise the point lies on the edge of the circle.
    /// </summary>
    private Vector3 BornPosition(bool insideArea = false)
    {
        int i = 10;
        Vector3 pos = Vector3.zero;

        while (0 < i--)
        {
            float rnd = Random.Range(45 * Mathf.Deg2Rad, 270 * Mathf.Deg2Rad);
            float dist = insideArea ? Random.Range(0, VisibleRadius) : VisibleRadius;

            pos = _cameraTarget.transform.position + new Vector3(Mathf.Sin(rnd), Mathf.Cos(rnd)) * dist;
            bool tooClose = false;

            foreach (var item in _pieces)
            {
                if (((Vector2)(item.transform.position - pos)).sqrMagnitude < _currentBackgroundConfig.MinDistanceOnEmit * _currentBackgroundConfig.MinDistanceOnEmit)
                {
                    tooClose = true;
                    break;
                }
            }

            if (!tooClose)
                break;
        }

        // i ends at -1 only when all ten tries were too close; the zero vector then marks failure
        // for callers that test sqrMagnitude.
        if (i < 0)
        {
            return Vector3.zero;
        }

        // The point starts at the camera's z; subtracting the camera-to-emitter depth difference
        // puts it on the emitter's z plane.
        pos -= Vector3.forward * (_cameraTarget.transform.position.z - transform.position.z);

        return pos;
    }

    /// <summary>
    /// Creates _poolAllocateCount inactive copies of each sample under a storage child. Every copy
    /// goes into both lists, and the pool never grows, so Emit returns null once all copies are in
    /// use. A count of zero or less is reset to 10.
    /// </summary>
    private void InitPool()
    {
        if (_poolAllocateCount <= 0)
            _poolAllocateCount = 10;

        if (_poolStorage == null)
        {
            _poolStorage = new GameObject().transform;
            _poolStorage.gameObject.name = "Pieces Pool";
            _poolStorage.SetParent(transform);
        }

        // Skipped while the lists exist; StopWorking nulls both, so the next Init rebuilds them
        // for the new samples.
        if (_poolInstances == null || _poolStash == null)
        {
            _poolInstances = new List<GameObject>[_currentBackgroundConfig.Samples.Length];
            _poolStash = new List<GameObject>[_currentBackgroundConfig.Samples.Length];

            for (int i = 0; i < _currentBackgroundConfig.Samples.Length; i++)
            {
                _poolInstances[i] = new List<GameObject>(_poolAllocateCount);
                _poolStash[i] = new List<GameObject>(_poolAllocateCount);

                for (int j = 0; j < _poolAllocateCount; j++)
                {
                    GameObject sample = _currentBackgroundConfig.Samples[i];

                    GameObject obj = Instantiate(sample);
                    obj.transform.SetParent(_poolStorage);
                    obj.name = sample.name + " " + i + "-" + j;
                    obj.SetActive(false);

                    _poolInstances[i].Add(obj);
                    _poolStash[i].Add(obj);
                }

            }
        }
    }

    /// <summary>
    /// Pops from the end of the stash for varNum. When orOther is set and that stash is empty, it
    /// takes from the first non-empty stash in index order. An entry that compares equal to null
    /// yields null and leaves the stash one entry shorter.
    /// </summary>
    private GameObject Spawn(int varNum, bool orOther = false)
    {
        if (_poolStash == null)
            return null;

        int lastPos = _poolStash[varNum].Count - 1;
        GameObject obj = null;

        if (lastPos >= 0)
        {
            obj = _poolStash[varNum][lastPos];
            _poolStash[varNum].RemoveAt(lastPos);

            if (obj == null)
                return null;

            obj.SetActive(true);

            return obj;
        } 
        else if (orOther == true)
        {
            for (int i = 0; i < _poolStash.Length; i++)
            {
                lastPos = _poolStash[i].Count - 1;

                if (lastPos >= 0)
                {
                    obj = _poolStash[i][lastPos];
                    _poolStash[i].RemoveAt(lastPos);

                    if (obj == null)
                        return null;

                    obj.SetActive(true);

                    return obj;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Objects outside this pool are destroyed instead of being stashed; stashed ones get their
    /// sample's scale back, since Emit scales from it.
    /// </summary>
    private void Despawn(GameObject obj)
    {
        if (_poolStash == null || _poolInstances == null)
            return;

        for (int i = 0; i < _poolInstances.Length; i++)
        {
            if (_poolInstances[i].Contains(obj))
            {
                _poolStash[i].Add(obj);
                obj.SetActive(false);
                obj.transform.SetParent(_poolStorage);
                obj.transform.localScale = _currentBackgroundConfig.Samples[i].transform.localScale;

                return;
            }
        }
        Destroy(obj);
    }

}
