/*
 * Scrolls the material's texture sideways while running; go starts it with a speed derived from
 * the object's x scale, and stop halts it.
 */
using UnityEngine;

/// <summary>
/// Background transition.
/// </summary>
public class BackgroundTransition:MonoBehaviour {

    public float offsetX, offsetY;
    public bool _go = false;
    public float _speed = 0.005f;
    public float m = 1;//為了座標系不一樣的係數

    void Update()
    {
        if (_go)
        {
            offsetX += _speed * Time.deltaTime;
            // Wraps the offset back below 1.
            if (offsetX > 1)
                offsetX--;
            gameObject.GetComponent<MeshRenderer>().material.mainTextureOffset =
            new Vector2(offsetX, offsetY);
        }
    }

    public void go()
    {
        _go = true;
        _speed = 400 / transform.localScale.x / 0.85f * m;
    }

    public void stop()
    {
        _go = false;
    }
}
