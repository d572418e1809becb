using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Xunit;

namespace Melvator.Tests
{
    public class TutorialJobTests
    {
        private const string Wheat = "20100010";
        private const string Feed = "20400010";
        private const string Bread = "20300010";

        [Fact]
        public void NewPlayerGoesThroughTheMainTutorialOnTheFarm()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                var tutorial = Tutorial.Tutorial.Instance;
                var mill = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Factory>().First();
                var fields = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Field>().ToList();

                // the first load opens with Aimit's story; a touch closes it, and the next step tells its own story
                Assert.True(UIManager.Instance.IsOpened<StoryUI>());
                var story = UIManager.Instance.Get<StoryUI>();
                Assert.Equal(L.Get("Tutorial.1"), story.View.GetComponentInChildren<StoryBalloon>().label.text);
                Assert.Equal(TutorialStep.FeedingChickens, tutorial.CurrentStep);
                TouchStory();
                Assert.NotSame(story, UIManager.Instance.Get<StoryUI>());
                Assert.Equal(L.Get("Tutorial.2"), UIManager.Instance.Get<StoryUI>().View.GetComponentInChildren<StoryBalloon>().label.text);

                // no chicken on the new farm is nothing to feed, and the feed mill stands already: once their stories are
                // read, the feed is next
                while (UIManager.Instance.IsOpened<StoryUI>())
                {
                    TouchStory();
                }
                Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep == TutorialStep.ProduceChickenFeed, 100));
                Assert.Equal(1, User.Instance.TutorialStep[(int)TutorialStep.FeedingChickens]);
                Assert.Equal(1, User.Instance.TutorialStep[(int)TutorialStep.BuildingFeedMill]);

                // meanwhile the rest of the farm waits: a field doesn't answer
                fields[0].gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.False(FloatingUI.Instance.menu.IsTarget(fields[0].ObjectId));

                // the feed is queued at the mill, at once (the tutorial doesn't wait for the server)
                mill.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Drop(mill, Feed);
                Assert.Single(mill.Model.Producing);
                Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep == TutorialStep.AddingFields, 100));

                // three fields are sown
                fields[0].gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(fields[0].ObjectId));
                foreach (var field in fields.Take(3))
                {
                    field.gameObject.SendMessage("OnMenuDragOver", Wheat, SendMessageOptions.RequireReceiver);
                }
                Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep == TutorialStep.BuildingOven, 100));

                // the oven from the shop: placed, built at once for cash, and baking bread
                TestFarm.Press(FarmUI.Instance.bottom.btnShop);
                var oven = TestFarm.Place(Define.OvenId, 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(oven.ObjectId), 100));
                oven.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => oven.BuildState == FacilityState.Idle, 100));
                oven.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Drop((Factory)oven, Bread);
                Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep == TutorialStep.InputName, 100));

                // last, the farm's name: a blank one is refused, a name ends the tutorial
                Assert.True(UIManager.Instance.IsOpened<TutorialInputNameUI>());
                var name = UIManager.Instance.Get<TutorialInputNameUI>();
                name.input.value = " ";
                name.Ok();
                Assert.True(name.labelError.gameObject.activeSelf);
                Assert.True(UIManager.Instance.IsOpened<TutorialInputNameUI>());
                name.input.value = "Melfarm";
                name.Ok();
                Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep == TutorialStep.End, 1000));
                Assert.False(UIManager.Instance.IsOpened<TutorialInputNameUI>());
                Assert.Equal("Melfarm", (string)User.Instance.Info.Name);
                Assert.Equal(1, User.Instance.TutorialStep[(int)TutorialStep.InputName]);
            }
        }

        // a touch on the story once its balloon has come (StoryUI waits 0.4 s between balloons)
        private static void TouchStory()
        {
            EngineLoop.RunFrames(30);
            UIManager.Instance.Get<StoryUI>().gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            EngineLoop.RunFrames(2);
        }

        // the recipe dragged from the factory's menu over the factory, where the drag ends
        private static void Drop(Factory factory, string itemId)
        {
            factory.gameObject.SendMessage("OnMenuDragOver", itemId, SendMessageOptions.RequireReceiver);
            factory.gameObject.SendMessage("OnMenuDragEnd", itemId, SendMessageOptions.RequireReceiver);
        }
    }
}
