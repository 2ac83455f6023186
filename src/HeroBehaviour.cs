/*
 * Moves the hero to wherever the player clicks, along a smoothed path from NavMesh2D, and asks an
 * emoji when the click lands on one that is in trigger range. Emojis on layer 10 are tracked in
 * neighborEmoji as they enter and leave the hero's trigger. Clicks are ignored while
 * GameMainLoop's letter panel is open, and m_letter is the single letter the hero carries, which
 * GameMainLoop reads and sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroBehaviour : MonoBehaviour
{

    List<Vector2> path;
    public List<Transform> neighborEmoji;
    public GameMainLoop m_loop;
    public Letter m_letter;
    public Animator m_ani;
    private void Awake()
    {
        path = new List<Vector2>();
        neighborEmoji = new List<Transform>();
        m_loop = GameObject.Find("GameLoop").GetComponent<GameMainLoop>();
        m_letter = null;
    }
    void Start()
    {
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0)&&!m_loop.LetterUI.activeSelf)
        {
            Vector2 tarPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A 0.1-unit circle around the clicked world point finds what was clicked.
            Collider2D[] cols = Physics2D.OverlapCircleAll(tarPos, 0.1f);
            for(int a=0;a<cols.Length;a++)
            {
                // Only emojis already in trigger range can be asked; the first match wins.
                if(neighborEmoji.Contains(cols[a].transform))
                {
                    var leb = cols[a].GetComponent<LittleEmojiBehaviour>();
                    leb.AskEmoji();
                    break;
                }
            }

            // Stopping by name ends an earlier walk, so only one ClickToMove runs at a time.
            StopCoroutine("ClickToMove");
            StartCoroutine("ClickToMove",tarPos);
        }
    }

    IEnumerator ClickToMove(Vector2 tarPos)
    {
        m_ani.SetBool("iswalk",true);
        path = NavMesh2D.GetSmoothedPath(transform.position,tarPos);
        while (path != null && path.Count!=0)
        {
            // The sprite faces left when the next waypoint lies to the left.
            m_ani.GetComponent<SpriteRenderer>().flipX = transform.position.x> path[0].x;
            // At 8 units per second and 60 frames per second the hero moves about 0.13 units per
            // frame, and a waypoint is dropped once it is within 0.01.
            transform.position = Vector2.MoveTowards(transform.position,path[0],8 * Time.deltaTime);
            if(Vector2.Distance(transform.position,path[0])<0.01f)
            {
                path.RemoveAt(0);
            }
            yield return new WaitForEndOfFrame();
        }
        m_ani.SetBool("iswalk", false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only colliders on layer 10 are recorded, and each only once.
        if(!neighborEmoji.Contains(collision.transform)&&collision.gameObject.layer==10)
        {
            neighborEmoji.Add(collision.transform);
        }
    }


    private void OnTriggerExit2D(Collider2D collision)
    {
        if (neighborEmoji.Contains(collision.transform))
        {
            neighborEmoji.Remove(collision.transform);
        }
    }


}
