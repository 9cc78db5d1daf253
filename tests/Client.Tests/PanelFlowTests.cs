/*
 * Drives two UI panels, a prompt and a menu-group picker, through their show and hide transitions
 * by pumping real engine frames. Each test wires the panel's object tree by hand (content panel,
 * layout with a cell prefab, tweens on a pad object), then calls Show and uses RunUntil to wait
 * for the view state to settle. Both tests shorten SettingExe_AnimSpeed.TransDuration and assign
 * the static MGUI.whl before building, so these statics are shared between the tests.
 */
using System;
using UnityEngine;
using Xunit;

namespace Client.Tests
{
    /// <summary>A prompt button's target; the prompt calls its private method by name.</summary>
    public class Confirmer : MonoBehaviour
    {
        /// <summary>
        /// Counts calls so the test can check that one button click invoked the target exactly
        /// once.
        /// </summary>
        public int confirmed;
        void Confirm() { confirmed++; }
    }

    public class PanelFlowTests
    {
        /// <summary>
        /// Creates a fresh GameObject named after the component type and returns the added
        /// component. SetParent with false keeps local values rather than world position. A null
        /// parent leaves the object at the scene root.
        /// </summary>
        static T Add<T>(GameObject parent) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Polls by running one engine frame and sleeping 5 ms, for at most five seconds of
        /// wall-clock time.
        /// </summary>
        static void RunUntil(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < until) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(5); }
            // Checked again because the loop also exits on the deadline. If the condition never
            // held, this assert fails the test.
            Assert.True(done());
        }

        /// <summary>The prompt panel as the scene holds it: content panel, labels, tweens and a button prefab.</summary>
        static GO_Prompt BuildPrompt()
        {
            MGUI.whl = Add<UIWidget>(null);
            MGUI.whl.height = 1536;
            MGUI.sUIRoot = Add<UIRoot>(null);
            var prompt = Add<GO_Prompt>(null);
            var content = Add<UIPanel>(prompt.gameObject);
            prompt.ContentGr = content.gameObject;
            prompt.Rect = content;
            var cellPrefab = Add<GO_PromptCell>(null);
            cellPrefab.go_Prompt = prompt;
            // The cell prefab stays unparented. Only its label is wired, which is what each
            // laid-out button cell copies.
            cellPrefab.LayoutC_PromptCell = new Layout_PromptCell { lb = Add<UILabel>(cellPrefab.gameObject) };
            prompt.layoutL = new Layout_Prompt
            {
                lbMessage = Add<UILabel>(content.gameObject), lbDetail = Add<UILabel>(content.gameObject),
                CellParent = content.gameObject, CellPrefab = cellPrefab.gameObject, Padding = 10,
            };
            var pad = Add<UIWidget>(prompt.gameObject).gameObject;
            var tw = pad.AddComponent<UIPlayTween>();
            prompt.trans = new Trans_Prompt
            {
                GrTransObj = pad, twPos = pad.AddComponent<TweenPosition>(),
                twPadH = pad.AddComponent<TweenHeight>(), twPadW = pad.AddComponent<TweenWidth>(),
            };
            // Init runs only after every field above is assigned. The test then expects vState
            // Initialized and an inactive content object.
            prompt.Init();
            return prompt;
        }

        [Fact]
        public void PanelShowsAfterItsTransitionAndResetsWhenHidden()
        {
            // A 0.05 s transition keeps each RunUntil wait far below its five-second deadline.
            SettingExe_AnimSpeed.TransDuration = 0.05f;
            var prompt = BuildPrompt();
            var target = Add<Confirmer>(null);
            Assert.Equal(ViewState.Initialized, prompt.vState);
            Assert.False(prompt.ContentGr.activeSelf);

            // The three arrays line up by index: button "Yes" calls method "Confirm" on target.
            MGUI.Prompt(true, "Close the day?", "3 tables open", new[] { "Yes" }, new MonoBehaviour[] { target }, new[] { "Confirm" });
            prompt.Show();
            Assert.Equal(ViewState.Showing, prompt.vState);
            Assert.Equal(GUIState.Prompt, MGUI.UIState);
            // While Showing, the content panel is still fully transparent. Alpha becomes 1 only
            // once the state reaches Shown.
            Assert.Equal(0f, prompt.Rect.alpha);

            // After the transition time the buttons are laid out and the panel turns visible.
            RunUntil(() => prompt.vState == ViewState.Shown);
            Assert.Equal(1f, prompt.Rect.alpha);
            // One button was supplied, yet two cells are expected. A "str-Cancel" cell follows the
            // given "Yes".
            Assert.Equal(new[] { "Yes", "str-Cancel" }, prompt.layoutL.Cells.ConvertAll(c => c.name));
            Assert.Equal("\nClose the day?", prompt.layoutL.lbMessage.text);
            Assert.False(MGUI.InTransition);

            // A button calls its target by name and hides the prompt; hidden, it is reset.
            var yes = (GO_PromptCell)prompt.layoutL.Cells[0];
            // Clicking both calls the target's method by name and starts hiding, as the next two
            // asserts show.
            yes.OnClick();
            Assert.Equal(1, target.confirmed);
            Assert.Equal(ViewState.Hiding, prompt.vState);
            RunUntil(() => prompt.vState == ViewState.Hidden);
            Assert.False(prompt.ContentGr.activeSelf);
            Assert.Empty(prompt.layoutL.Cells);
            // Unity's overloaded == reports a destroyed object as null, so this shows the cell
            // itself was destroyed, not just removed from the list.
            Assert.True(yes == null);
            Assert.Null(prompt.adapter);
            // Cleans up the prompt so its object does not linger into later tests.
            UnityEngine.Object.Destroy(prompt.gameObject);
        }

        [Fact]
        public void MenuGroupPickerTurnsVisibleBesideAFloatingOrder()
        {
            SettingExe_AnimSpeed.TransDuration = 0.05f;
            MGUI.whl = Add<UIWidget>(null);
            MGUI.whl.height = 1536;
            var picker = Add<GO_MenuGroups>(null);
            var content = Add<UIPanel>(picker.gameObject);
            picker.ContentGr = content.gameObject;
            picker.Rect = content;
            picker.viewMenu = Add<ViewMenu>(null);
            picker.go_TableOrder = Add<GO_TableOrder>(null);
            // The order is put into the Float state, the case named by this test.
            picker.go_TableOrder.stt = Stt.Float;
            var cellPrefab = Add<GO_MenuGroupsCell>(null);
            cellPrefab.layoutC = new Layout_MenuGroupsCell { lb = Add<UILabel>(cellPrefab.gameObject), bg = Add<UISprite>(cellPrefab.gameObject) };
            picker.adapter = new Adapter_MenuGroups();
            picker.layoutL = new Layout_MenuGroups
            {
                padBG = Add<UISprite>(content.gameObject), goPadDim = new GameObject(), scroll = Add<UIScrollView>(content.gameObject),
                CellParent = content.gameObject, CellPrefab = cellPrefab.gameObject, Padding = 10,
            };
            var pad = Add<UIWidget>(picker.gameObject).gameObject;
            pad.AddComponent<UIPlayTween>();
            picker.trans = new Trans_MenuGroups { GrTransObj = pad, twPadH = pad.AddComponent<TweenHeight>(), twPadW = pad.AddComponent<TweenWidth>() };

            // Opened from the menu while the order floats, the picker lists the groups and shows.
            picker.Show();
            // Show alone starts the transition. Frames must be pumped before the picker counts as
            // Shown.
            RunUntil(() => picker.vState == ViewState.Shown);
            // One cell is expected, one per group the adapter lists in this setup.
            Assert.Single(picker.layoutL.Cells);
            Assert.Equal(1f, picker.Rect.alpha);
        }
    }
}
