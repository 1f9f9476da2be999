/*
 * Base user control for tiles that, on first load, adds a 30 by 30 corner indicator to the first
 * Grid found among its visual children: a half-transparent dark triangle with a check image. The
 * Activated flag then shows or hides that indicator. The Loaded handler and the Activates setter
 * both call drawIndicator, and the _isDrawn flag keeps the canvas from being added or its name
 * registered twice. Activated can be set before the canvas exists: the flag is stored, and
 * drawIndicator reads it when it builds the canvas. Subclasses reach the shell through the
 * protected shellApp field, which ShellApp sets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace IceShell
{
    /// <summary>
    /// Inherit this class to make a modern style
    /// tile nav.
    /// </summary>
    public class BaseTile : UserControl
    {
        #region Private vars
        bool _isLoaded = false;
        protected bool isActivated = false;
        bool _activates = true;
        Canvas activeCheckCanvas = null;
        protected Shell shellApp = null;
        bool _isDrawn = false;
        #endregion

        public BaseTile() : base()
        {
            Loaded += new RoutedEventHandler(BaseTile_Loaded);
        }

        private void BaseTile_Loaded(object sender, RoutedEventArgs e)
        {
            // _isLoaded is set even when no Grid was found, so a later Loaded event does not retry
            // drawing; only setting Activates to true does.
            if (_isLoaded) return;
            
            //Draw active indicator
            if (_activates)
                drawIndicator();

            _isLoaded = true;
        }

        private void drawIndicator()
        {
            if (_isDrawn)
                return;

            //Find if a grid
            var grids = UIHelper.FindVisualChildren<Grid>(this, true);

            //Add active box
            if (grids.Count > 0)
            {
                // Only the first Grid returned gets the indicator; when there is none, _isDrawn
                // stays false and nothing is added.
                Grid grid = grids[0];
                // Adds a row definition when the grid has none, so the row 0 used below is a
                // defined row.
                if (grid.RowDefinitions.Count == 0)
                {
                    RowDefinition gridRow = new RowDefinition();
                    grid.RowDefinitions.Insert(0, gridRow);
                }

                //Canvas for Active Indicator
                activeCheckCanvas = new Canvas();
                activeCheckCanvas.Name = "ActiveCheck";
                // Registering the name lets FindName and storyboards in this control's name scope
                // reach the canvas as ActiveCheck; registering the same name a second time would
                // throw, which the _isDrawn guard prevents.
                this.RegisterName("ActiveCheck", activeCheckCanvas);
                activeCheckCanvas.Visibility = isActivated ? Visibility.Visible : Visibility.Collapsed;
                activeCheckCanvas.VerticalAlignment = VerticalAlignment.Top;
                activeCheckCanvas.HorizontalAlignment = HorizontalAlignment.Right;
                activeCheckCanvas.Height = 30;
                activeCheckCanvas.Width = 30;

                //Background for it
                Polygon triangle = new Polygon();
                triangle.Fill = new BrushConverter().ConvertFromString("#FF202020") as SolidColorBrush;
                triangle.Opacity = 0.5D;
                PointCollection triPoints = new PointCollection();
                // Points (0,0), (30,0) and (30,30) fill the upper-right half of the 30 by 30
                // canvas, which is the corner the canvas is aligned to.
                triPoints.Add(new Point(0, 0));
                triPoints.Add(new Point(30, 0));
                triPoints.Add(new Point(30, 30));
                triangle.Points = triPoints;
                Grid.SetRow(triangle, 0);

                //Image over that
                Image indicatorImg = new Image();
                indicatorImg.Source = new BitmapImage(new Uri(UIHelper.IMG_PATH + "List-Check-9.png"));
                indicatorImg.Width = 12;
                indicatorImg.Height = 12;
                // The 12 by 12 image starts at x 15, y 4, which puts the check in the right part
                // of the triangle.
                indicatorImg.Margin = new Thickness(15, 4, 0, 0);

                //Draw into the canvas
                activeCheckCanvas.Children.Add(triangle);
                activeCheckCanvas.Children.Add(indicatorImg);

                //Add to Grid
                grid.Children.Add(activeCheckCanvas);
                Grid.SetRow(activeCheckCanvas, 0);
                Grid.SetColumn(activeCheckCanvas, 0);

                _isDrawn = true;
            }

        }
       
        public bool Activates
        {
            set
            {
                _activates = value;
                if (_activates)
                    drawIndicator();
            }
            get { return _activates; }
        }

        public Shell ShellApp
        {
            set { shellApp = value; }
        }        

        public virtual bool Activated
        {
            set
            {                
                // Before the indicator is drawn the canvas is null, so only the flag is stored and
                // it is applied when the canvas is drawn.
                if (_activates && activeCheckCanvas != null)
                {
                    if (value)
	                {
                        activeCheckCanvas.Visibility = Visibility.Visible; 
	                }
                    else
                    {
                        activeCheckCanvas.Visibility = Visibility.Hidden;
                    }                    
                }
                isActivated = value;
            }
            get
            {
                return isActivated;
            }
        }        
    }
}
