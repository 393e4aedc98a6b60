/*
 * Start, Update and both 2D trigger callbacks have empty bodies, and the Player tag check leads to
 * no action.
 */
using UnityEngine;

public class UI_tutorial : MonoBehaviour
{

    void Start()
    {
        
    }
    private void OnTriggerEnter2D(Collider2D a_collider)
    {
        if(a_collider.tag == "Player")
        {
        }
    }

    private void OnTriggerExit2D(Collider2D a_collider)
    {
    }



    void Update()
    {

    }

}
