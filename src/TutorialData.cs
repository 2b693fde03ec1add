/*
 * The tutorial steps. A value is the tutorial flag that TutorialManager.CheckTutorial(value)
 * moves to from the flag before it, and the index of the step's objects in TutorialManager.
 */
public static class TutorialData
{
    public enum Category
    {
        feed = 4,
    }
}
