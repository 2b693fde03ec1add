// The tutorial steps. A value is the tutorial flag that TutorialManager.CheckTutorial(value)
// moves to from the flag before it, and the index of the step's objects in TutorialManager.
public static class TutorialData
{
    public enum Category
    {
        start = 0,
        buyFish = 3,
        feed = 4,
        canLevelUp = 5,
        levelUp = 6,
        end = 99,
        complete = 100,
    }
}
