/*
 * Draws a power-path diagram: a source label at left, a load label at right, a reference net label
 * along the bottom, and a chain of power net boxes across the top, all joined by arrows. The
 * setters (Init, SetRefNet, SetPowerNets, SetCurrentLoadPinModel) store state that the Paint
 * handler reads on the next repaint. Init must run before SetPowerNets is given two or more nets,
 * because each adjacent pair is looked up through simulatorManager. When results are enabled and a
 * manager is present, voltage and current boxes with green or red marks are drawn around the
 * source and load labels. Double-clicking a "..." mark between power boxes opens a dialog for the
 * components the two nets share.
 */
using Newtonsoft.Json;
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer
{
    public partial class ConnectionGraphicControl : UserControl
    {
        /// <summary>
        /// Placeholder shown as the only power net when none is selected; it is drawn in the error
        /// pen's red.
        /// </summary>
        private readonly string errorNoPower = "ERROR : No Power Net Selected";
        private readonly string errorNoRef = "Error : No Ref Net Selected";
        /// <summary>
        /// Margins are added on each side of measured text, so a box is 20 px wider and taller than
        /// its text. The voltage pair is used by DrawVoltageResult and the current pair by
        /// DrawRectWithCorrectWrongMark.
        /// </summary>
        private readonly int voltageResultXMargin = 10;
        private readonly int voltageResultYMargin = 10;
        private readonly int currentResultXMargin = 10;
        private readonly int currentResultYMargin = 10;

        /// <summary>
        /// Stays null until Init; the Paint handler then draws fixed literal values instead of
        /// simulator results.
        /// </summary>
        private SimulatorManager simulatorManager = null;

        /// <summary>
        /// These pens belong to the control and are reused on every paint; powerPen only supplies
        /// the color of the power net text.
        /// </summary>
        Pen errorPen = new Pen(Color.Red, 3.0f);
        Pen orangePen = new Pen(Color.Orange, 3.0f);
        Pen blackLinePen = new Pen(Color.Black, 1.0f);
        Pen blackLineArrowPen = new Pen(Color.Black, 3.0f);
        Pen penBold = new Pen(Color.Black, 3.0f);
        Pen powerPen;

        /// <summary>
        /// Holds one mark per adjacent pair of power nets, so its count is PowerNets.Count - 1.
        /// Each rectangle starts empty and is filled in during paint.
        /// </summary>
        List<ConnectComponentsMark> componentMarks = new List<ConnectComponentsMark>();

        /// <summary>
        /// When null, the load result boxes are skipped.
        /// </summary>
        CompPinModel currentLoadPinModel = null;
        /// <summary>
        /// Created on first access by the PowerNets property.
        /// </summary>
        List<string> powerNetCollection = null;


        /// <summary>
        /// Enables the result overlay in paint; setting it does not trigger a repaint.
        /// </summary>
        public bool DrawResult { get; set; }


        public ConnectionGraphicControl()
        {
            InitializeComponent();

            // Set the value of the double-buffering style bits to true.
            this.DoubleBuffered = true;

            // Seeding the placeholder lets the first paint show a red power box before any nets
            // are set.
            PowerNets.Add(errorNoPower);      
        
            refNetLabel.Text = errorNoRef;
            refNetLabel.ForeColor = Color.Red;
        
            powerPen = blackLinePen;
            // The arrow cap sits on the end point, so every arrow points toward the second point
            // passed to DrawLine.
            blackLineArrowPen.EndCap =  LineCap.ArrowAnchor;
            this.simulatorManager = null;
        }

        public void Init(SimulatorManager simulatorManager)
        {
            this.simulatorManager = simulatorManager;
        }

        public void SetSrcComponentName(string name)
        {
            srcCompLabel.Text = name;
        }
      
        
        /// <summary>
        /// Passing null restores the red error text.
        /// </summary>
        public void SetRefNet(NetObject refNet)
        {
            if (refNet != null)
            {
                refNetLabel.Text = refNet.Name;
                refNetLabel.ForeColor = Color.Black;
            }
            else
            {
                refNetLabel.Text = errorNoRef;
                refNetLabel.ForeColor = Color.Red;
            }

        }

        /// <summary>
        /// Rebuilds the net names and their marks together. For nets A, B, C, PowerNets becomes [A,
        /// B, C] and marks are made for (A,B) and (B,C). An empty list puts back the placeholder
        /// and switches the text to red. No repaint is requested here.
        /// </summary>
        public void SetPowerNets(List<NetObject> powerNets)
        {
            PowerNets.Clear();
            this.componentMarks.Clear();
            if(powerNets.Count > 0)
            {
                for (int i = 0; i < powerNets.Count; i++)
                {
                    PowerNets.Add(powerNets[i].Name);
                    // A pair is only formed when a next net exists, which keeps marks one fewer
                    // than nets.
                    if(i < powerNets.Count-1)
                    {
                        List<ComponentObject> commonComps = simulatorManager.GetCommonComponent(powerNets[i], powerNets[i + 1]);
                        this.componentMarks.Add(new ConnectComponentsMark(new Rectangle(), commonComps));
                    }
                    
                }

                powerPen = blackLinePen;
            }
            else
            {
                PowerNets.Add(errorNoPower);
                powerPen = errorPen;
            }
            
        }

        /// <summary>
        /// Only a non-null model triggers a repaint; clearing it to null leaves the old result on
        /// screen until some other paint.
        /// </summary>
        public void SetCurrentLoadPinModel(CompPinModel pinModel)
        {
            this.currentLoadPinModel = pinModel;
            if(pinModel != null)
                this.Invalidate();
        }

        private void DrawRectangle(Graphics g, Rectangle rect)
        {
   

        }

        private void FixedPartPanel_Resize(object sender, EventArgs e)
        {
            

        }
        private void DrawTextLabel(Graphics g, Point location, int width, int heigt, string text)
        {

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Formats with two decimals, e.g. 3.2 gives "3.20V".
        /// </summary>
        private string GetVoltageString(double voltage)
        {
            return string.Format("{0:0.00}V", voltage);
        }

        /// <summary>
        /// Draws only when there is exactly one source model; with none or several, nothing is
        /// drawn.
        /// </summary>
        private void DrawSourceCompResult(Graphics g)
        {
            if (simulatorManager.SourceCompModels.Count == 1)
            {
                var sourceComp = simulatorManager.SourceCompModels[0];
                var sourcePrms = sourceComp.ResultData;
                string supplyPower = GetVoltageString(sourcePrms.Voltage);
                string supplyGround = GetVoltageString(sourcePrms.VoltageDropOnGround);

                MarkType groundMarkType = MarkType.eNormal;
                // A ground drop above 0.01 V is flagged red, e.g. 0.02 gives eError. Exactly 0.01
                // stays eNormal, which is a thin black box.
                if (sourceComp.ResultData.VoltageDropOnGround > 0.01)
                {
                    groundMarkType = MarkType.eError;
                }


                // The supply voltage box is always marked green.
                DrawVoltageResult(g, new RectangleF(srcCompLabel.Location.X, srcCompLabel.Location.Y, srcCompLabel.Width, srcCompLabel.Height), supplyPower, MarkType.eCorrect, supplyGround, groundMarkType);

                Point location = srcCompLabel.Location;
                 // A square whose side equals the label height, placed just right of the label.
                 // The mark goes in this square and the text box follows it.
                 var currentRectF = new RectangleF(location.X + srcCompLabel.Width, srcCompLabel.Location.Y, srcCompLabel.Height, srcCompLabel.Height);
                string currentText = $"{sourceComp.GetCurrentResultString()}\n{sourceComp.GetPwrPinCurrentResultString()}";

                DrawRectWithCorrectWrongMark(g, currentRectF, currentText, sourceComp.PassSourceSuccessCriteria());
            }


        }

        /// <summary>
        /// Draws the load comp result.
        /// </summary>
        /// <param name="g">The Graphics</param>
        private void DrawLoadCompResult(Graphics g)
        {
            if (this.currentLoadPinModel == null)
                return;

            var loadComp = this.currentLoadPinModel;
            var loadPrms = loadComp.ResultData;
            // The upper box shows Voltage plus the ground drop, the lower box shows the drop, and
            // the side box shows Voltage alone. For example, 2.84 and 0.18 give "3.02V", "0.18V"
            // and "2.84V".
            string supplyPower = GetVoltageString(loadPrms.Voltage + loadPrms.VoltageDropOnGround);
            string supplyGround = GetVoltageString(loadPrms.VoltageDropOnGround);

            string currentString = GetVoltageString(loadPrms.Voltage);

            // A single pass/fail result colors both voltage boxes and picks the tick or cross.
            var markType = MarkType.eCorrect;
            if (!loadComp.PassLoadSuccessCriteria())
            {
                markType = MarkType.eError;
            }

            DrawVoltageResult(g, new RectangleF(loadGraphicLabel.Location.X, loadGraphicLabel.Location.Y, loadGraphicLabel.Width, loadGraphicLabel.Height), supplyPower, markType, supplyGround, markType);

            Point location = loadGraphicLabel.Location;
            var currentRectF = new RectangleF(location.X + loadGraphicLabel.Width, loadGraphicLabel.Location.Y, loadGraphicLabel.Height, loadGraphicLabel.Height);


            DrawRectWithCorrectWrongMark(g, currentRectF, currentString, loadComp.PassLoadSuccessCriteria());
        }
        

        /// <summary>
        /// Both boxes get the wider of the two text widths so they line up. The power box sits
        /// above and left of the reference rectangle's top-left corner, and the ground box sits
        /// below and left of its bottom-left corner. For example, text widths 30 and 25 both become
        /// 30 plus 20 margin, giving 50.
        /// </summary>
        private void DrawVoltageResult(Graphics g, RectangleF refRectange, string powerVoltage, MarkType powerMarkType, string groundVoltage, MarkType groundMarkType)
        {
            SizeF powerSz = g.MeasureString(powerVoltage, this.Font);
            SizeF groundSz = g.MeasureString(groundVoltage, this.Font);
            if(powerSz.Width > groundSz.Width)
            {
                groundSz.Width = powerSz.Width;
            }
            else
            {
                powerSz.Width = groundSz.Width;
            }

            // CreateRectPen returns a new pen, which is disposed here; the text uses the same
            // pen's brush so it matches the box color.
            using (Pen pen = CreateRectPen(powerMarkType))
            {
                powerSz.Width += 2 * voltageResultXMargin;
                powerSz.Height += 2 * voltageResultYMargin;
                PointF powerRstLocation = new PointF(refRectange.Left - powerSz.Width, refRectange.Top - powerSz.Height);
                var powerRstRect = new RectangleF(powerRstLocation.X, powerRstLocation.Y, powerSz.Width, powerSz.Height);

                g.DrawRectangle(pen, powerRstRect.X, powerRstRect.Y, powerRstRect.Width, powerRstRect.Height);
                using (StringFormat tempFormat = new StringFormat())
                {
                    tempFormat.LineAlignment = StringAlignment.Center;
                    tempFormat.Alignment = StringAlignment.Center;
                    g.DrawString(powerVoltage, this.Font, pen.Brush, powerRstRect, tempFormat);
                }


            }

            using (Pen pen = CreateRectPen(groundMarkType))
            {
                groundSz.Width += 2 * voltageResultXMargin;
                groundSz.Height += 2 * voltageResultYMargin;
                PointF groundRstLocation = new PointF(refRectange.Left - groundSz.Width, refRectange.Bottom);
                var groundRstRect = new RectangleF(groundRstLocation.X, groundRstLocation.Y, groundSz.Width, groundSz.Height);

                g.DrawRectangle(pen, groundRstRect.X, groundRstRect.Y, groundRstRect.Width, groundRstRect.Height);
                using (StringFormat tempFormat = new StringFormat())
                {
                    tempFormat.LineAlignment = StringAlignment.Center;
                    tempFormat.Alignment = StringAlignment.Center;
                    g.DrawString(groundVoltage, this.Font, pen.Brush, groundRstRect, tempFormat);
                }
            }
        }

        /// <summary>
        /// Lines drawn first run from the middle-left of the reference net label across to under
        /// the source label, then up to the source label's bottom edge.
        /// </summary>
        private void ConnectionGraphicControl_Paint(object sender, PaintEventArgs e)
        {
            //draw from ref net
            Point refMidLeftLoc = new Point(refNetLabel.Location.X, refNetLabel.Location.Y + refNetLabel.DisplayRectangle.Height / 2);

            //upper
            var srcMidDown = new Point(srcCompLabel.Location.X + srcCompLabel.Width / 2, srcCompLabel.Location.Y + srcCompLabel.Height);
            var srcRef = new Point(srcMidDown.X, refMidLeftLoc.Y);

            e.Graphics.DrawLine(blackLineArrowPen, refMidLeftLoc, srcRef);
            e.Graphics.DrawLine(blackLineArrowPen, srcRef, srcMidDown);

            //lower
            int  xInterval = this.loadGraphicLabel.Width / 5;

            Point loadGraphicBottomLeft = new Point(loadGraphicLabel.Location.X, loadGraphicLabel.Location.Y + loadGraphicLabel.Height);
            for (int i = 1; i < 5; i++)
            {
                var loadBottom = new Point(loadGraphicBottomLeft.X + (i * xInterval), loadGraphicBottomLeft.Y);
                var lowerGround = new Point(loadGraphicBottomLeft.X + (i * xInterval), refNetLabel.Location.Y);
                e.Graphics.DrawLine(blackLineArrowPen, loadBottom, lowerGround);
            }

            // The Y value mirrors the reference net's distance below the load label above the load
            // label. At design size that is 229*2 - 334 + 59 = 183, and it is also the bottom edge
            // of every power box (upperY).
            Point loadGraphicMidUpper = new Point(loadGraphicLabel.Location.X + this.loadGraphicLabel.Width / 2, loadGraphicLabel.Location.Y * 2 - refNetLabel.Location.Y + loadGraphicLabel.Height);
            Point loadGraphicMidLow = new Point(loadGraphicLabel.Location.X + this.loadGraphicLabel.Width / 2, refNetLabel.Location.Y);

            e.Graphics.DrawLine(blackLineArrowPen, loadGraphicMidUpper, loadGraphicMidLow);
            int upperY = loadGraphicLabel.Location.Y * 2 - refNetLabel.Location.Y + loadGraphicLabel.Height;

            // After the loop this holds the last box's height, which places the source's
            // horizontal feed line at mid-height of the boxes.
            int powerBoxHeight = 0;
            int srcIntervalX = refNetLabel.Location.X;
            int xMarign = 40;
            int srcWidthMarign = 20;
            int srcHeightMargin = 20;

            Rectangle lastPowerRect = new Rectangle();
            // Boxes are laid left to right from the reference net label's left edge, each sized to
            // its text plus 20 and spaced 40 px apart.
            for (int i = 0; i < this.PowerNets.Count; i++)
            {

                SizeF textSize = e.Graphics.MeasureString(this.PowerNets[i], this.Font);
                Size SrcSize = new Size(Convert.ToInt32(textSize.Width) + srcWidthMarign, Convert.ToInt32(textSize.Height) + srcHeightMargin);
                powerBoxHeight = SrcSize.Height;
                if (i == this.PowerNets.Count - 1)
                {
                    // The last box is stretched so its right edge meets the load label's right
                    // edge. For example, start 400 with width 100 ends at 500, short of 828, so
                    // the width becomes 428.
                    if (srcIntervalX + SrcSize.Width < loadGraphicLabel.Location.X + loadGraphicLabel.Width)
                    {
                        SrcSize.Width = loadGraphicLabel.Location.X + loadGraphicLabel.Width - srcIntervalX;
                    }
                }

                Point srcLocation = new Point(srcIntervalX, upperY - SrcSize.Height);
                Rectangle srcRectangle = new Rectangle(srcLocation, SrcSize);

                if (i > 0)
                {
                    //Old power net to New Power net
                    var oldPwrRef = GraphicUtils.GetRectPoint(lastPowerRect, RectPoint.MiddleRight);
                    var newPwrRef = GraphicUtils.GetRectPoint(srcRectangle, RectPoint.MiddleLeft);

                    e.Graphics.DrawLine(blackLineArrowPen, oldPwrRef, newPwrRef);

                    // The check i <= componentMarks.Count keeps index i-1 in range. With the
                    // placeholder list there are no marks, so this block is skipped.
                    if(componentMarks.Count > 0 && i <= componentMarks.Count)
                    {
                        // The mark spans the 40 px gap between the two boxes and sits one box
                        // height above the previous box. It is stored so MouseDoubleClick can
                        // hit-test it.
                        var markRect = new Rectangle(lastPowerRect.Right, lastPowerRect.Top - lastPowerRect.Height, newPwrRef.X - oldPwrRef.X, lastPowerRect.Height);
                        this.componentMarks[i-1].Rectangle = markRect;
                        using (var tempPen = CreateRectPen(MarkType.eNormal))
                        {
                            e.Graphics.DrawRectangle(tempPen, markRect);
                            TextRenderer.DrawText(e.Graphics, "...", this.Font, markRect, tempPen.Color);
                        }
                    }
                }

                // Text color comes from powerPen, so it is red only when the placeholder is shown.
                TextRenderer.DrawText(e.Graphics, this.PowerNets[i], this.Font, srcRectangle, powerPen.Color);
                e.Graphics.DrawRectangle(orangePen, srcRectangle);

                srcIntervalX = srcIntervalX + SrcSize.Width + xMarign;
                lastPowerRect = srcRectangle;
            }



              // Runs from the source label's top center up to the boxes' mid-height, then across
              // to the reference net label's left X, where the first power box begins.
              Point srcMidUpper = GraphicUtils.GetRectPoint(new Rectangle(srcCompLabel.Location, srcCompLabel.Size), RectPoint.TopCenter);
             Point srcPowerCorner = new Point(srcMidUpper.X, upperY - powerBoxHeight / 2);
              Point srcNetLoc = new Point(refNetLabel.Location.X, srcPowerCorner.Y);

              e.Graphics.DrawLine(blackLineArrowPen, srcMidUpper, srcPowerCorner);
              e.Graphics.DrawLine(blackLineArrowPen, srcPowerCorner, srcNetLoc);

              // Results need both the flag and a manager.
              if (this.DrawResult && this.simulatorManager != null)
              {


                  this.DrawSourceCompResult(e.Graphics);
                  this.DrawLoadCompResult(e.Graphics);
              }
              // Without a manager, these fixed values are drawn whatever DrawResult says.
              if (this.simulatorManager == null)
              {
                  this.DrawVoltageResult(e.Graphics, new RectangleF(srcCompLabel.Location.X, srcCompLabel.Location.Y, srcCompLabel.Width, srcCompLabel.Height), "3.20V", MarkType.eCorrect, "0.00V", MarkType.eCorrect);

                  Point location = srcCompLabel.Location;
                  var currentRectF = new RectangleF(location.X + srcCompLabel.Width, srcCompLabel.Location.Y, srcCompLabel.Height, srcCompLabel.Height);
                  string currentText = "1.46A\n44mA/PIn";

                  DrawRectWithCorrectWrongMark(e.Graphics, currentRectF, currentText, true);


                  this.DrawVoltageResult(e.Graphics, new RectangleF(loadGraphicLabel.Location.X, loadGraphicLabel.Location.Y, loadGraphicLabel.Width, loadGraphicLabel.Height), "3.02V", MarkType.eError, "0.18V", MarkType.eError);

                  location = loadGraphicLabel.Location;
                  currentRectF = new RectangleF(location.X + loadGraphicLabel.Width, loadGraphicLabel.Location.Y, loadGraphicLabel.Height, loadGraphicLabel.Height);
                  currentText = "2.84V";

                  DrawRectWithCorrectWrongMark(e.Graphics, currentRectF, currentText, false);

              }
        }

       

        /// <summary>
        /// Each call returns a new pen that the caller must dispose; eNormal and any other value
        /// give a thin black pen.
        /// </summary>
        private Pen CreateRectPen(MarkType mark)
        {
            float penWidth = 3.0f;
            switch (mark)
            {
                case MarkType.eCorrect:
                    return new Pen(Color.Green, penWidth);
                case MarkType.eError:
                    return new Pen(Color.Red, penWidth);
                case MarkType.eSetup:
                    return new Pen(Color.Purple, penWidth);
                case MarkType.eNormal:
                    return new Pen(Color.Black, 1f);

            }

            return new Pen(Color.Black, 1f);
        }




        /// <summary>
        /// The first square, with sides equal to rectF.Height, holds a two-stroke tick or a
        /// diagonal cross inset by the margins. The text box follows directly to its right,
        /// outlined in the mark's color, and its text is always drawn in black.
        /// </summary>
        private void DrawRectWithCorrectWrongMark(Graphics g, RectangleF rectF, string text,bool useCurrectMark)
        {
            var newRect = new RectangleF(rectF.Location, new SizeF(rectF.Height, rectF.Height));
            SizeF textSz = g.MeasureString(text, this.Font);
            PointF textLocation = new PointF(newRect.Location.X + newRect.Width, newRect.Location.Y);
            RectangleF textRectangle = new RectangleF(textLocation, textSz);
            textRectangle.Width += 2 * currentResultXMargin;
            textRectangle.Height += 2 * currentResultYMargin;
            // The text box is never shorter than the reference. For example, text height 13 plus
            // 20 gives 33, which is raised to a label height of 59.
            if(textRectangle.Height < rectF.Height)
            {
                textRectangle.Height = rectF.Height;
            }

            MarkType currentMarkType = MarkType.eCorrect;
            if(!useCurrectMark)
            {
                currentMarkType = MarkType.eError;
            }
            using (Pen pen = CreateRectPen(currentMarkType))
            {
                if (useCurrectMark)
                {
                   g.DrawLine(pen,new PointF(newRect.Left + currentResultXMargin, newRect.Top + (newRect.Height / 2)), 
                                  new PointF( newRect.Left + (newRect.Height/3), newRect.Bottom - currentResultYMargin));

                    g.DrawLine(pen, new PointF(newRect.Left + (newRect.Width / 3), newRect.Bottom - currentResultYMargin),
                                    new PointF(newRect.Right - currentResultYMargin, newRect.Top + (newRect.Height/3)));
                }
                else
                {
                    g.DrawLine(pen, new PointF(newRect.Left + currentResultXMargin, newRect.Top + currentResultYMargin),
                                   new PointF(newRect.Right - currentResultXMargin, newRect.Bottom - currentResultXMargin));

                    g.DrawLine(pen, new PointF(newRect.Left + currentResultXMargin, newRect.Bottom - currentResultYMargin),
                                    new PointF(newRect.Right - currentResultXMargin, newRect.Top + currentResultXMargin));
                }

                g.DrawRectangle(pen, textRectangle.X, textRectangle.Y, textRectangle.Width, textRectangle.Height);
            }

            using (Pen pen = CreateRectPen(MarkType.eNormal))
            {
                using (StringFormat tempFormat = new StringFormat())
                {
                    tempFormat.LineAlignment = StringAlignment.Center;
                    tempFormat.Alignment = StringAlignment.Center;
                    g.DrawString(text, this.Font, pen.Brush, textRectangle, tempFormat);
                }

            }
        }
       


        private void DrawRectangeMark(Graphics g, Rectangle rect, MarkType markType, string text)
        {

           


        }
       
        private void ConnectionGraphicControl_DoubleClick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Hit-tests against the rectangles stored by the most recent paint; before any paint they
        /// are empty and never match. The return means only the first matching mark opens a dialog.
        /// </summary>
        private void ConnectionGraphicControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            foreach(var item in this.componentMarks)
            {
                if(item.Rectangle.Contains(e.Location))
                {
                    item.Edit(this);
                    return;
                }
            }
        }
        /// <summary>
        /// Never returns null. Callers can edit the returned list directly, and the next paint uses
        /// it.
        /// </summary>
        public List<string> PowerNets
        {
            get
            {
                if (this.powerNetCollection == null)
                {
                    this.powerNetCollection = new List<string>();
                }

                return this.powerNetCollection;
            }
        }

        /// <summary>
        /// Reads and writes the same label text as SetSrcComponentName.
        /// </summary>
        public string SourceDesignator
        {
            get
            {
                return this.srcCompLabel.Text;
            }
            set
            {
                this.srcCompLabel.Text = value;
            }
        }

        private void SrcCompLabel_DoubleClick(object sender, EventArgs e)
        {
            // The dialog receives simulatorManager as it is, which is null before Init.
            using (Dialogs.SourcePropertyDialog sourceDig = new Dialogs.SourcePropertyDialog(this.simulatorManager))
            {
                sourceDig.ShowDialog(this);
            }
        }

        private void LoalGraphicLabel_DoubleClick(object sender, EventArgs e)
        {
            using (Dialogs.LoadPropertyDialog loadDig = new Dialogs.LoadPropertyDialog(this.simulatorManager))
            {
                loadDig.ShowDialog(this);
            }
        }
    }

    /// <summary>
    /// Pairs a clickable area in the diagram with the components returned for two adjacent power
    /// nets.
    /// </summary>
    internal class ConnectComponentsMark
    {
        private Rectangle rectangle;
        private List<ComponentObject> components = null;

        public Rectangle Rectangle
        {
            get
            {
                return this.rectangle;
            }
            set
            {
                this.rectangle = value;
            }
        }

        public List<ComponentObject> Components
        {
            get
            {
                return this.components;
            }
        }

        public ConnectComponentsMark(Rectangle rectangle, List<ComponentObject> components)
        {
            this.rectangle = rectangle;
            this.components = components;
        }

        /// <summary>
        /// Shows the component list modally, owned by parent; the dialog is disposed once it
        /// closes.
        /// </summary>
        public void Edit(Control parent)
        {
            using (Dialogs.ComponentPropertyDialog compDialog = new Dialogs.ComponentPropertyDialog())
            {
                compDialog.SetData(this.components);
                compDialog.ShowDialog(parent);
            }
        }
    }
}
