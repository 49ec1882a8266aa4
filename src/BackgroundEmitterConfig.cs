/*
 * Holds the inspector-tuned parameters for one background's emitter and exposes them read-only:
 * the sample prefabs, plus x-to-y ranges for emit interval, scale and speed. BackgroundEmitter
 * reaches this through GameBackgroundSettingInfo.EmmiterConfig, which loads it from a prefab.
 */
using System;
using UnityEngine;
using Assets.Game.Scripts.Services;

public class BackgroundEmitterConfig : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _samples;

    /// <summary>
    /// x is the shortest and y the longest wait between emits, in seconds; equal values give a
    /// fixed interval.
    /// </summary>
    [SerializeField]
    private Vector2 _emitInterval_FromTo = new Vector2(1, 1);

    [SerializeField]
    private Vector2 _scaleRange_FromTo = new Vector2(0.9f, 2);

    [SerializeField]
    private Vector2 _speedRange_FromTo = new Vector2(1f, 1.5f);

    /// <summary>
    /// The most that is subtracted from each white color channel; this color's alpha is not read.
    /// </summary>
    [SerializeField]
    private Color _colorRange = Color.grey;

    [SerializeField, Range(0, 90)]
    private float _rotationRange = 10;

    /// <summary>
    /// Minimum spacing, in x and y, between a new piece and any live piece.
    /// </summary>
    [SerializeField, Range(0, 15)]
    private float _minDistanceOnEmit = 6;

    [SerializeField, Range(0, 2)]
    private float _visibleRadiusScale = 1;

    [SerializeField]
    private GameBackgroundSettingInfo.BackgroundType _backgroundType = GameBackgroundSettingInfo.BackgroundType.Blowballs;

    public GameObject[] Samples { get { return _samples; } }
    public Vector2 EmitIntervalFromTo { get { return _emitInterval_FromTo; } }
    public Vector2 ScaleRangeFromTo { get { return _scaleRange_FromTo; } }
    public Vector2 SpeedRangeFromTo { get { return _speedRange_FromTo; } }
    public Color ColorRange { get { return _colorRange; } }
    public float RotationRange { get { return _rotationRange; } }
    public float MinDistanceOnEmit { get { return _minDistanceOnEmit; } }
    public float VisibleRadiusScale { get { return _visibleRadiusScale; } }
    public GameBackgroundSettingInfo.BackgroundType BackgroundType 
    { 
        get { return _backgroundType; }
    }
}
