/*
 * Puts a shirt number on a player model. It loads digit textures from Resources and assigns them,
 * with fixed offsets and scales, to two detail slots of the second material on the child named
 * futbolista. Numero.x feeds the _Detail2 slot and Numero.y feeds the _Detail slot. When x is
 * above 9, only y gets its own placement and the _Detail2 slot is scaled to zero.
 */
using UnityEngine;

public class ScriptDorsalElmero : MonoBehaviour {
    [SerializeField]
    public GameObject cuerpo;
    public Vector2 Numero;

    // Use this for initialization
    void Start () {
        // Numero is overwritten here, so any inspector value is ignored and the first branch
        // always runs; with (1, 0), DORSALES/0 goes into _Detail and DORSALES/1 into _Detail2.
        Numero = new Vector2(1, 0) ;
        if (Numero.x <= 9) {

            // Renderer.materials returns this renderer's own material instances, so these texture
            // changes affect only this model.
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTexture("_Detail", Resources.Load<Texture>("DORSALES/" + Numero.y.ToString()));
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureOffset("_Detail", DorsalDerecho());
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureScale("_Detail", new Vector2(6, 5.68f));


            //zquierdo
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTexture("_Detail2", Resources.Load<Texture>("DORSALES/" + Numero.x.ToString()));
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureOffset("_Detail2", DorsalIzquierdo());
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureScale("_Detail2", new Vector2(6, 6));
        } else {

            //derecho
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTexture("_Detail", Resources.Load<Texture>("DORSALES/" + Numero.y.ToString()));
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureOffset("_Detail", DorsalSoloDer());
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureScale("_Detail", new Vector2(6, 6));

            //zquierdo

            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTexture("_Detail2", Resources.Load<Texture>("DORSALES/1"));//estamos en la 1
            // A zero scale collapses the _Detail2 mapping onto a single point of its texture, set
            // by the offset on the next line.
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureScale("_Detail2", new Vector2(0, 0));
            cuerpo.transform.Find("futbolista").GetComponent<Renderer>().materials[1].SetTextureOffset("_Detail2", DorsalSoloIzq());
        }
    }

    /// <summary>
    /// Fixed UV offsets: SoloDer and SoloIzq serve the else branch, and Derecho and Izquierdo serve
    /// the first branch's _Detail and _Detail2.
    /// </summary>
    public Vector2 DorsalSoloDer()
    {
        return new Vector2(-3.68f, -3.91f);
    }

    public Vector2 DorsalSoloIzq()
    {
        return new Vector2(-0.29f,-0.65f);
    }

    public Vector2 DorsalDerecho()
    {
        return new Vector2(-3.93f, -3.51f);
    }

    public Vector2 DorsalIzquierdo()
    {
        return new Vector2(-3.35f, -3.81f);
    }
}
