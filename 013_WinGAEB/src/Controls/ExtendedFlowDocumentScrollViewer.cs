/*
 * Adds HideZoom, which finds the first Slider in the viewer's visual tree and removes the second
 * child of that slider's parent Grid.
 */
using System.Windows.Controls;
using System.Windows;
using WinGAEB.Tools;

namespace WinGAEB.Controls
{
    public class ExtendedFlowDocumentScrollViewer : FlowDocumentScrollViewer
    {
        
        public void HideZoom()
        {
            DependencyObjectInvestigator doi = new DependencyObjectInvestigator();

            doi.Investigate(this, typeof(Slider));
            if(doi.CollectedObjects.Count>0)
            {
                Grid g = (doi.CollectedObjects[0] as Slider).Parent as Grid;
                g.Children.RemoveAt(1);
            }
        }
    }
}
