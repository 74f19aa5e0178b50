using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace GameScenes
{
    /// <summary>
    /// Guided first moves. A tutorial, named like "Level1GamePlay", is a list of steps; a step
    /// names the cells ("x_y") the player may drag through and the cell the drag must end on.
    /// While one runs, the board takes only those cells, and a drag that ends elsewhere goes back.
    /// Tutorials come from Resources/Tutorials.json: { "Level1GamePlay": [ { "Tiles": [..],
    /// "Target": ".." }, .. ] }; without the file there are none.
    /// </summary>
    public class TutorialManager
    {
        public class TutorialStep
        {
            public List<string> Tiles = new List<string>();
            public string Target;
        }

        private const string TUTORIAL_FILE = "Tutorials";

        private static TutorialManager instance;

        public static TutorialManager inst
        {
            get
            {
                if (instance == null)
                    instance = new TutorialManager();
                return instance;
            }
        }

        private Dictionary<string, List<TutorialStep>> tutorials;
        private string runningKey;
        private int stepIndex;

        public bool IsOn()
        {
            return runningKey != null;
        }

        /// <summary>
        /// Starts the tutorial of that name, if there is one.
        /// </summary>
        public void StartTutorial(string key)
        {
            StopTutorial();
            List<TutorialStep> steps;
            if (getTutorials().TryGetValue(key, out steps) && steps.Count > 0)
            {
                runningKey = key;
                stepIndex = 0;
            }
        }

        public void StopTutorial()
        {
            runningKey = null;
            stepIndex = 0;
        }

        public bool IsInputValid(string key, string tileName)
        {
            if (runningKey == null || runningKey != key)
                return true;
            TutorialStep step = tutorials[runningKey][stepIndex];
            return step.Tiles.Contains(tileName) || step.Target == tileName;
        }

        /// <summary>
        /// A drag ended on tileName: true when that is what the tutorial asks (the tutorial moves
        /// to its next step, and ends after the last), false when the drag must go back.
        /// </summary>
        public bool PushEvent(string key, string tileName)
        {
            if (runningKey == null || runningKey != key)
                return true;
            List<TutorialStep> steps = tutorials[runningKey];
            if (steps[stepIndex].Target != tileName)
                return false;
            stepIndex++;
            if (stepIndex >= steps.Count)
                StopTutorial();
            return true;
        }

        private Dictionary<string, List<TutorialStep>> getTutorials()
        {
            if (tutorials != null)
                return tutorials;
            tutorials = new Dictionary<string, List<TutorialStep>>();
            TextAsset file = Resources.Load<TextAsset>(TUTORIAL_FILE);
            if (file != null)
                tutorials = JsonConvert.DeserializeObject<Dictionary<string, List<TutorialStep>>>(file.text);
            return tutorials;
        }
    }
}
