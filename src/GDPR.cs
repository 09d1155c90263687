using UnityEngine;

public class GDPR : MonoBehaviour {

    public GDPR()
    {

    }

    // Use this for initialization
    void Start ()
    {
        // A stored 1 means consent was given, so the panel stays hidden.
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            gameObject.SetActive(false);
        }
    }

    public void Agree()
    {
        PlayerPrefs.SetInt("GDPR", 1);
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
