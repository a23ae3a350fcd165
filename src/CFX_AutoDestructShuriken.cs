/*
 * Polls the attached particle system every half second and, once it and its children hold no live
 * particles, either deactivates or destroys the GameObject; since the check restarts on each
 * OnEnable, a deactivated effect can be re-enabled and reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();

        while (ps != null)
        {
            yield return new WaitForSeconds(0.5f);

            if (!ps.IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                    break;
                }
                else
                {
                    GameObject.Destroy(this.gameObject);
                    break;
                }
            }
        }
    }
}
