/*
 * Opens two external pages through Application.OpenURL: a store listing via a market URI, and a
 * website.
 */
using UnityEngine;

public class OpenUrlManager : MonoBehaviour
{
    public void OpenGameSite()
    {
        Application.OpenURL("market://details?id="+ "com.Walk_Solrivio.Push_Line");
    }

    public void OpenPP()
    {
        Application.OpenURL("https://sites.google.com/view/walkberko");
    }
}
