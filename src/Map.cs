/*
 * Takes a single snapshot for the map. Create detaches the map camera, aims it at the render
 * texture and enables it. The coroutine waits until the frame has rendered, then disables the
 * camera and applies the map material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
    [SerializeField]
    Camera mapCamera;
    [SerializeField]
    RenderTexture renderTexture;
    [SerializeField]
    Material mapMat;
    [SerializeField]
    MeshRenderer mapRenderer;
    public void Create(){
        mapCamera.transform.SetParent(null);
        mapCamera.targetTexture = renderTexture;
        mapCamera.gameObject.SetActive(true);
        StartCoroutine("getCameraTexture");
    }
    IEnumerator getCameraTexture(){
        yield return new WaitForEndOfFrame();
        mapCamera.gameObject.SetActive(false);
        mapRenderer.material = mapMat;
    }
}
