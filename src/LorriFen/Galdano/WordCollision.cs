/*
 * Tracks which Word the player is standing over through trigger contact. On entry the Word goes
 * into overDanger when it is an obstacle and into overWord otherwise; on exit the same field is
 * cleared. Only one player component is updated, chosen in this order: Boss, then an enabled
 * PlayerWater, then Player.
 */
namespace LorriFen.Galdano{
using UnityEngine;
using UnityEngine.UI;


	public class WordCollision : MonoBehaviour
	{


		public GameObject player;


		private void OnTriggerEnter2D(Collider2D other)
		{   
            if (other.gameObject.tag == "Word")
            {
                if (other.gameObject.name == "detector")
                {
                    return;
                }

                // A Word-tagged object without a Word component reaches the else branch with null,
                // which clears overWord.
                Word word = other.gameObject.GetComponent<Word>();

                if (word != null && word.isObstacle())
                {
                    // Boss takes priority even when other player components are present; a
                    // disabled PlayerWater is passed over in favour of Player.
                    if (player.GetComponent<Boss>() != null)
                        player.GetComponent<Boss>().overDanger = word;

                    else if (player.GetComponent<PlayerWater>() != null && player.GetComponent<PlayerWater>().enabled)
                        player.GetComponent<PlayerWater>().overDanger = word;

                    else if (player.GetComponent<Player>() != null)
                        player.GetComponent<Player>().overDanger = word;

                }
                else
                {
                    if (player.GetComponent<Boss>() != null)
                        player.GetComponent<Boss>().overWord = word;

                    else if (player.GetComponent<PlayerWater>() != null && player.GetComponent<PlayerWater>().enabled)
                        player.GetComponent<PlayerWater>().overWord = word;

                    else if (player.GetComponent<Player>() != null)
                        player.GetComponent<Player>().overWord = word;

                }
            }
		}
		
		private void OnTriggerStay2D (Collider2D other)
		{
		}

		/// <summary>
		/// Exit has no check for the detector name, so leaving such an object runs the same
		/// clearing.
		/// </summary>
		private void OnTriggerExit2D(Collider2D other)
		{
            if (other.gameObject.tag == "Word")
            {
                Word word = other.gameObject.GetComponent<Word>();

                if (word != null && word.isObstacle())
                {
                    if (player.GetComponent<Boss>() != null)
                        player.GetComponent<Boss>().overDanger = null;

                    else if (player.GetComponent<PlayerWater>() != null && player.GetComponent<PlayerWater>().enabled)
                        player.GetComponent<PlayerWater>().overDanger = null;

                    else if (player.GetComponent<Player>() != null)
                        player.GetComponent<Player>().overDanger = null;
                }
                else
                {
                    // Boss only clears overWord, while PlayerWater and Player first copy it into
                    // lastWordOver.
                    if (player.GetComponent<Boss>() != null)
                        player.GetComponent<Boss>().overWord = null;

                    else if (player.GetComponent<PlayerWater>() != null && player.GetComponent<PlayerWater>().enabled)
                    {
                        // lastWordOver takes the word just left, or null if none was set.
                        PlayerWater playerWater = player.GetComponent<PlayerWater>();
                        playerWater.lastWordOver = playerWater.overWord;
                        playerWater.overWord = null;
                    }
                    else if (player.GetComponent<Player>() != null)
                    {
                        var player1 = player.GetComponent<Player>();
                        player1.lastWordOver = player1.overWord;
                        player1.overWord = null;
                    }
                }
            }
        }
    }
}
