/*
 * Runs 2D navigation against a fake ArcMap application with an 800 by 600 extent inside a 1600 by
 * 1200 full extent. Pushes, lifts and twists build up and are applied at the release. With dynamic
 * display on, each input is applied at once instead. Key 2 toggles dynamic display and key 31 goes
 * to the full extent.
 */
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using Xunit;

namespace ArcGIS3DxWare.Tests
{
    public class MapNavigationTests : PluginTest
    {
        private readonly MxApplicationClass m_app = new MxApplicationClass();
        private readonly IActiveView m_view;

        public MapNavigationTests()
        {
            m_view = ((IMxDocument)m_app.Document).ActiveView;
            m_view.Extent = Envelope(0, 0, 800, 600);
            m_view.FullExtent = Envelope(-400, -300, 1200, 900);
            Create(m_app);
        }

        [Fact]
        public void PushPansLiftZoomsTwistTurnsAndTheReleaseAppliesEach()
        {
            Move(10, 0, 0);
            Move(10, 0, 0);
            AssertEnvelope(m_view.Extent, 0, 0, 800, 600);
            Release();
            // Two pushes of 10 at factor 0.5 pan the extent 2 units in X, so each push counts 1.
            AssertEnvelope(m_view.Extent, 2, 0, 802, 600);

            Move(0, 200, 0);
            Move(0, 200, 0);
            Release();
            // Two lifts of 200 widen the extent by 5%, from 840 by 630 about the same centre (402,
            // 300).
            AssertEnvelope(m_view.Extent, -18, -15, 822, 615);

            Move(0, 0, 0, 0, 1, 0, 100);
            Move(0, 0, 0, 0, 1, 0, 100);
            Release();
            // Two twists of 100 about Y together turn the display by -2.5.
            Assert.Equal(-2.5, m_view.ScreenDisplay.DisplayTransformation.Rotation, 6);
        }

        [Fact]
        public void DynamicDisplayMovesScalesAndTurnsTheBoundsAtEachInput()
        {
            ((IDynamicMap)m_view.FocusMap).DynamicMapEnabled = true;
            Move(10, 50, 0, 0, 1, 0, 100);
            // A single input is applied immediately: pan and size change together, and the display
            // turns by -0.5 rather than the -2.5 that two twists gave at release.
            AssertEnvelope(m_view.Extent, -40, -50, 860, 650);
            Assert.Equal(-0.5, m_view.ScreenDisplay.DisplayTransformation.Rotation, 6);
        }

        [Fact]
        public void Key2TogglesDynamicDisplayAndKey31GoesToTheFullExtent()
        {
            IDynamicMap map = (IDynamicMap)m_view.FocusMap;
            Key(2);
            Assert.True(map.DynamicMapEnabled);
            Key(2);
            Assert.False(map.DynamicMapEnabled);
            Key(31);
            AssertEnvelope(m_view.Extent, -400, -300, 1200, 900);
        }

        [Fact]
        public void DominantAxisPicksOneGestureAndAZoomStepPastZeroIsDropped()
        {
            // Y beside a larger X starts a pan only: the extent keeps its size
            Move(10, 4, 0);
            Move(10, 4, 0);
            Release();
            AssertEnvelope(m_view.Extent, 2, 0, 802, 600);

            // A step that would take the zoom below zero leaves it as it was
            Move(0, -5000, 0);
            Move(0, -5000, 0);
            Release();
            AssertEnvelope(m_view.Extent, 2, 0, 802, 600);

            Move(0, -1000, 0);
            Move(0, -1000, 0);
            Release();
            // Two lifts of -1000 shrink the extent by a quarter, to 600 by 450, about the same
            // centre (402, 300).
            AssertEnvelope(m_view.Extent, 102, 75, 702, 525);
        }
    }
}
