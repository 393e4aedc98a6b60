/*
 * A three-page tutorial viewer. pageNumber tracks the current page. The Next and Prev handlers
 * change it, and imageManager shows the matching image and sets which buttons can be pressed.
 * Moving past page 3 reveals the BeginGameMenu canvas. Its Yes handler loads the world map through
 * MagiManageLevels, and its No handler returns to page 3.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI__tutorials : MonoBehaviour
{
    void Start()
    {
        

        // Each field already holds a component, so these calls return the component of the same
        // type on that same object.
        BeginGameMenu = BeginGameMenu.GetComponent<Canvas>();
        BtnNext = BtnNext.GetComponent<Button>();
        BtnPrev = BtnPrev.GetComponent<Button>();

        // Starts on page 1 with the start-game canvas hidden and only Next usable.
        BeginGameMenu.enabled = false;
        BtnNext.interactable = true;
        BtnPrev.interactable = false;

                image01.SetActive(true);
                image02.SetActive(false);
                image03.SetActive(false);
    }
    public UnityEngine.UI.Button BtnNext;
    public UnityEngine.UI.Button BtnPrev;

    public UnityEngine.Canvas BeginGameMenu;
    public UnityEngine.GameObject image01;
    public UnityEngine.GameObject image02;
    public UnityEngine.GameObject image03;

    public string NextSceneName;

    private int pageNumber = 1;
    public void imageManager()
    {

        
    // Clamps low page numbers. For example, Prev on page 1 gives 0, which is reset to 1 here.
    if(pageNumber <= 1)
    {
        BtnPrev.interactable = false;
        BtnNext.interactable = true;
        image01.SetActive(true);
        image02.SetActive(false);
        image03.SetActive(false);
        pageNumber = 1;
    }


            if(pageNumber == 2)
            {
                image01.SetActive(false);
                image02.SetActive(true);
                image03.SetActive(false);
                BtnPrev.interactable = true;
                BtnNext.interactable = true;
            }

          if(pageNumber == 3)
            {
                image01.SetActive(false);
                image02.SetActive(false);
                image03.SetActive(true);
                BtnPrev.interactable = true;
                BtnNext.interactable = true;
            }
            // Past the last page, for example at 4, image 3 stays visible, both buttons are locked
            // and the canvas is shown. pageNumber stays above 3 until Btn_No_Press sets it back.
            if(pageNumber > 3)
            {
                image01.SetActive(false);
                image02.SetActive(false);
                image03.SetActive(true);
                BeginGameMenu.enabled = true;
                BtnNext.interactable = false;
                BtnPrev.interactable = false;
            }
    }
    public void BtnNext_press()
    {
        pageNumber += 1;
        imageManager();
        Debug.Log("btn next");
        Debug.Log("pageNumber :" + pageNumber);
    }

    public void BtnPrev_press()
    {
        pageNumber -= 1;
        imageManager();
        Debug.Log("btn next");
        Debug.Log("pageNumber :" + pageNumber);
    }

    /// <summary>
    /// Restores the page-3 state directly, without going through imageManager.
    /// </summary>
    public void Btn_No_Press()
    {
        BeginGameMenu.enabled = false;
        image01.SetActive(false);
        image02.SetActive(false);
        image03.SetActive(true);
        pageNumber = 3;
        BtnNext.interactable = true;
        BtnPrev.interactable = true;
    }

    public void Btn_Yes_Press()
    {
        // Goes to the world map with no camera transition.
        MagiManageLevels.Single.LoadScene(MagiLevelState.WorldMap, TransitionCamera.ETransition.None);
    }
}
