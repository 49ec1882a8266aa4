/*
 * Blurs the attached camera's image. OnRenderImage downsamples the frame, runs a number of
 * two-pass iterations through a material built from the shader given to Init, and writes the
 * result to the screen. SetBlur maps a strength from 0 to 1 to a downsample level, a blur size and
 * an iteration count. GetScreenShot hands the next blurred frame to a callback, and IsDisableBlur
 * makes the component turn itself off after one more frame.
 */
using System;
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class BlurCamera : MonoBehaviour
{
    Material _blurMaterial;
											   
	int _CurrentDownsample;
	float _CurrentBlurSize;
	Vector4 _parametr;
	int _CurrentBlurIterations;
	
	int _downSampleMax = 2;

	private Action<RenderTexture> _screenShotCallback;
	private bool _isShot;

    Shader _blurShader;
    float _blurSize;
    int _iteration;

    public void Init(Shader blurShader,float blurSize,int iteration)
    {
        _blurShader = blurShader;
        _blurSize = blurSize;
        _iteration = iteration;
        _isShot = false;
        _CurrentDownsample = 0;
	    _CurrentBlurSize = 0;
	    _CurrentBlurIterations = 0;
		_blurMaterial = new Material(_blurShader);
		_parametr = new Vector4 ();
    }

	void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
		// Each downsample level halves both the buffer and the sample offset: at level 1, a
		// 1920x1080 source renders at 960x540 with a scale of 0.5.
		float scale = 1.0f / (1.0f * (1 << _CurrentDownsample));
		
		_parametr.x = _CurrentBlurSize * scale;
		_parametr.y = - _CurrentBlurSize * scale;          
		
		_blurMaterial.SetVector ("_Parameter", _parametr);
		source.filterMode = FilterMode.Bilinear;
		
		int renderWidth = source.width >> _CurrentDownsample;
		int renderHeight = source.height >> _CurrentDownsample;

		RenderTexture renderBuffer = RenderTexture.GetTemporary (renderWidth, renderHeight, 0, source.format);
		renderBuffer.filterMode = FilterMode.Bilinear;
		Graphics.Blit (source, renderBuffer, _blurMaterial, 0);
		
		for(var i = 0; i < _CurrentBlurIterations; i++) 
		{            
			// The offsets grow by the loop index, so each iteration samples farther out than the
			// one before.
			_parametr.x += i;
			_parametr.y += i; 
			
			_blurMaterial.SetVector ("_Parameter", _parametr);
			
			 RenderTexture renderTempBuffer = RenderTexture.GetTemporary (renderWidth, renderHeight, 0, source.format);
			 renderTempBuffer.filterMode = FilterMode.Bilinear;
			 Graphics.Blit (renderBuffer, renderTempBuffer, _blurMaterial, 1);
			 RenderTexture.ReleaseTemporary (renderBuffer);
			 renderBuffer = renderTempBuffer;
			 renderTempBuffer = RenderTexture.GetTemporary (renderWidth, renderHeight, 0, source.format);
			 renderTempBuffer.filterMode = FilterMode.Bilinear;
			 Graphics.Blit (renderBuffer, renderTempBuffer, _blurMaterial, 2);
			 RenderTexture.ReleaseTemporary (renderBuffer);
			 renderBuffer = renderTempBuffer;
        }
			
		Graphics.Blit (renderBuffer, destination);

		if (_isShot) {
			// The buffer is released right after the callback returns, so the receiver has to use
			// or copy it at once.
			_screenShotCallback.SafeInvoke(renderBuffer);
			_isShot = false;
		}
		
		RenderTexture.ReleaseTemporary (renderBuffer);
        if (IsDisableBlur)
        {
            IsDisableBlur = false;
            this.enabled = false;
        }
    }
	public void GetScreenShot(Action<RenderTexture> action)
    {
		_screenShotCallback = action;
		_isShot = true;
    }
	public void SetBlur (float size)
    {
		// With the maximum downsample of 2 and a size of 0.4, the level rounds to 1 and the
		// iteration count becomes 40% of the configured count, rounded.
		_CurrentDownsample = Mathf.RoundToInt( _downSampleMax * size);
		_CurrentBlurSize = _blurSize * size;
		_CurrentBlurIterations = Mathf.RoundToInt(_iteration * size);
	}
    public bool IsDisableBlur { get; set; }
}
