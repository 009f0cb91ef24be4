/*
 * Redirects an object's renderer to show a point-filtered render texture whose size is the given
 * size times a scale factor. The constructor swaps in a new material and keeps the old one.
 * DrawModule copies the scaled source into that texture on each call. CleanUp must run afterwards
 * to restore the old material and free the texture and material.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DefaultModule {
    GameObject outputView;
    RenderTexture outputRt;
    Material outputMaterial;
	Material prevOutputMaterial;

	private int width, height;
	private int scaledWidth, scaledHeight;
	private float scaleFactor;
  private float mouseX;
  private float mouseY;
  private Vector3 worldPos;

	public DefaultModule(GameObject _outputView, int _width, int _height, float _scaleFactor) {
		width = _width;
		height = _height;

		// The output size is rounded, e.g. 1920 x 0.5 gives 960 and 1080 x 0.5 gives 540.
		scaledWidth = Mathf.RoundToInt(width * _scaleFactor);
		scaledHeight = Mathf.RoundToInt(height * _scaleFactor);

		scaleFactor = _scaleFactor;
        outputRt = new RenderTexture(scaledWidth, scaledHeight, 0);
        outputRt.enableRandomWrite = true;
        outputRt.filterMode = FilterMode.Point;
        outputRt.Create();

        outputMaterial = new Material(Shader.Find("Legacy Shaders/Diffuse"));
        outputMaterial.mainTexture = outputRt;

        outputView = _outputView;
		// Kept so CleanUp can put it back; reading Renderer.material gives this renderer its own
		// material instance.
		prevOutputMaterial = outputView.GetComponent<Renderer>().material;
		outputView.GetComponent<Renderer>().material = outputMaterial;
        //blank sound
        AudioClip audioClip = null;
        outputView.GetComponent<AudioSource>().clip = audioClip;
        outputView.GetComponent<AudioSource>().Play();
        
	}

	public void CleanUp() {
		outputView.GetComponent<Renderer>().material = prevOutputMaterial;
		UnityEngine.Object.DestroyImmediate( outputRt );
		UnityEngine.Object.DestroyImmediate( outputMaterial );
	}

	public void UpdateModule(Texture2D source, float x, float y, Vector3 pos) {
        mouseX = x;
        mouseY = y;
        worldPos = pos;

    }

	public void DrawModule( RenderTexture _sourceRt, RenderTexture _scaledSourceRt ) {
        Graphics.Blit(_scaledSourceRt, outputRt);
	}

	

}
