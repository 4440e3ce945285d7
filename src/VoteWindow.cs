using UnityEngine;

/// <summary>
/// Opens the store page where the player can vote for the game.
/// </summary>
public class VoteWindow : MonoBehaviour
{
    [SerializeField]
    private string votePageUrl;

    public void OpenTestVotePage()
    {
        Application.OpenURL(votePageUrl);
    }
}
