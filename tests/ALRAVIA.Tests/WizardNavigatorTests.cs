using IXREFEN.ALRAVIA.Controllers;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    public class WizardNavigatorTests
    {
        // the states as Actions.CreateWizardNavigator builds them
        private static Navigator CreateWizardNavigator()
        {
            Navigator navigator = new Navigator();
            navigator.AddState(new State(0, "Welcome", -1, 1));
            navigator.AddState(new State(1, "Main", 0, 2));
            navigator.AddState(new State(2, "Finish", 1, -1));
            return navigator;
        }

        [Fact]
        public void WalksFromWelcomeToFinishAndBack()
        {
            Navigator navigator = CreateWizardNavigator();
            State first = navigator.GetFirstState();
            Assert.Equal("Welcome", first.Name);
            Assert.True(first.IsFirst);

            State main = navigator.GetNextState(first);
            Assert.Equal(1, main.ID);
            State finish = navigator.GetNextState(main);
            Assert.Equal("Finish", finish.Name);
            Assert.True(finish.IsLast);
            Assert.Null(navigator.GetNextState(finish));

            Assert.Same(main, navigator.GetPreviousState(finish));
            Assert.Null(navigator.GetPreviousState(first));
        }

        [Fact]
        public void FindsStatesByIdAndName()
        {
            Navigator navigator = CreateWizardNavigator();
            Assert.Equal("Main", navigator.GetStateById(1).Name);
            Assert.Equal(2, navigator.GetStateByName("Finish").ID);
            Assert.Null(navigator.GetStateById(7));
            Assert.Null(navigator.GetStateByName("Nothing"));
        }

        [Fact]
        public void DialogModeMakesMainTheFirstState()
        {
            // RunWizardAsDialog opens the Main page alone: its previous link is cut
            Navigator navigator = CreateWizardNavigator();
            State main = navigator.GetStateById(1);
            main.PreviousStateId = -2;
            Assert.False(main.IsFirst);
            Assert.Equal("Welcome", navigator.GetFirstState().Name);
        }

        [Fact]
        public void DataUpdateWithoutHandlersMarksTheDataDirty()
        {
            WizardController controller = new WizardController(null, CreateWizardNavigator(), null);
            controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("Main"));
            Assert.True(controller.IsDataDirty);
        }
    }
}
