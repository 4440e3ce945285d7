/*
 * Creates one QuestionUI row per clue under a vertical layout and keeps them in an array.
 * InitialClues must run before the other methods. SetData fills each row with its clue and either
 * a letter-count hint or the solved answer, and marks the row solved or reset. CheckRightQuestion
 * and ResetQuestions later change single rows or all of them, and every public method takes
 * zero-based indices into that array.
 */
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Debug;
public class QuestionSection : MonoBehaviour
{
    QuestionUI[] questionUI;

    public void InitialClues(int dataLength, GameObject questionPrefab)
    {
        var parent = this.transform;
        this.questionUI = new QuestionUI[dataLength];
        for (int i = 0; i < dataLength; i++)
        {
            this.questionUI[i] = Instantiate(questionPrefab).GetComponent<QuestionUI>();
            this.questionUI[i].transform.SetParent(parent, false);
        }
        this.GetComponent<VerticalLayoutGroup>().CalculateLayoutInputVertical();
    }

    // Set Data For Each question (Clue And Answer)
    public void SetData(string[] bakedAnswer, string[] answer, string[] clue, bool[] solveState,Color solveColor)
    {

        // The loop count comes from bakedAnswer, so it must not exceed the number of rows, and
        // answer, clue and solveState need at least as many entries.
        for (int i = 0, length = bakedAnswer.Length; i < length; i++)
        {
            //:: Cretae Answer Sample
            int letterCount = bakedAnswer[i].Length;
            // The count goes before the word after two spaces, e.g. a five-letter answer gives "
            // 5حرف".
            string answerSample = string.Format("  {1}{0}", "حرف", letterCount);

            // :: Set Question Answer to Solved Answer
            if (solveState[i])
            {
                // An empty answer throws here; text starting above code 256 is kept as is.
                if (answer[i][0] > 256)
                {
                    // Persian Or Aabics Word
                   answerSample = answer[i];
                }
                else
                {
                    // English Or Other Language Word

                    // Up Case First Char (Default Is lower Case)
                    answerSample = char.ToUpper(answer[i][0]) + answer[i].Substring(1);
                }
            }

            // Clue Style Is Persian / Arabics
            var clueSentence = clue[i];

            // Reverse If Clue Style Is persian
            if (clueSentence[0] > 256)
            {
                // Only clues that start above code 256 go through faConvertLine, while answers
                // always pass through faConvert.
                clueSentence = clue[i].faConvertLine();
            }

            // Initilize Sentences
            this.questionUI[i].Initilize(
                                    clue: clueSentence,
                                    answer: answerSample.faConvert(),
                                    number: i + 1);

            // Solved rows use 0 as SolveQuestion's second argument, while CheckRightQuestion
            // passes 2.
            if (solveState[i])
            {
                this.questionUI[i].SolveQuestion(solveColor, 0);
            }
            else
            {
                this.questionUI[i].ResetQuestion();
            }
        }
    }
    public bool IsQuestionSolved(int index) { return this.questionUI[index].IsSovled; }

    // When User Solve Answer
    public void CheckRightQuestion(int index,string answer, Color answarColor)
    {
        // Short-Time Right Color Answer Animated
        this.questionUI[index].SolveQuestion(answarColor, 2);
        // Set Right Anser
        this.questionUI[index].AnswerHint = answer.faConvert();
    }

    // When User Press Reset Game
    // Set Question UI To Default State
    public void ResetQuestions(string[] bakedClue)
    {
        // bakedClue needs one entry per row; its lengths rebuild the same letter-count hints that
        // SetData shows for unsolved rows.
        for (int i = 0; i < this.questionUI.Length; i++)
        {
            this.questionUI[i].ResetQuestion();
            int letterCount = bakedClue[i].Length;
            string answerSample = string.Format("  {1}{0}", "حرف", letterCount);
            this.questionUI[i].AnswerHint = answerSample.faConvert();
        }
    }

    // When User Need For Help or Its Hi tapped Help Button
    public Text GetQuestionAnswerText(int questionId)
    {
        // Returns the row's Text component itself, so the caller can change the shown answer
        // directly.
        return this.questionUI[questionId].Answer;
    }
}
