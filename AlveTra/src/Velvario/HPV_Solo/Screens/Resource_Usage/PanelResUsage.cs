/*
 * Paints the attached resUsage into the panel's client area on each repaint, and Timescale scrolls
 * the view back to the file's earliest start.
 */
using System;
using AlveTra.PseudoInteractions;
using AlveTra;
using AlveTra.PseudoDrawing;
using ValdeTra;
using CollaborationService.Shared;
using Velvario.HPV_Solo.Support_Classes;

namespace Velvario.HPV_Solo.Screens.Resource_Usage 
{
	public class PanelResUsage : AlveTra.PseudoInteractions.Panel
	{
		/// <summary>
		/// Reused across paints; only Y, Width and Height change, so X stays 0.
		/// </summary>
		Rectangle clip = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Stays -1 until the first mouse-up.
		/// </summary>
		int panelMouseY = -1;
		public HScrollBarAdv hScrollBar;
		public ResourceUsageGen resUsage;

		public PanelResUsage()
		{
		}

	 	protected void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		public virtual void Show()
		{
			if (resUsage != null)
			{
			}
		}

		protected void OnPaint(PaintEventArgs pevent)
		{
			if (resUsage != null)
			{
				if (pevent.ClipRectangle.X == 0 && pevent.ClipRectangle.Y == 34)
				{
					clip.Y = 34;
				}
				else
				{
					clip.Y = 0;
				}
				clip.Width = ClientSize.Width;
				clip.Height = ClientSize.Height;

				// Replace discards the incoming clip region, so drawing may cover the whole client
				// area below clip.Y.
				pevent.Graphics.SetClip(clip, CombineMode.Replace);
				resUsage.Draw(pevent.Graphics);
			}
		}

		/// <summary>
		/// Needs resUsage and hScrollBar set; Invalidate(true) also repaints child controls.
		/// </summary>
		public void Timescale()
		{
			resUsage.hScroll = 0;
			resUsage.unit.hDate = new DateTime(resUsage.mFile.EarliestStart.Ticks);
			hScrollBar.Value = 0;
			Invalidate(true);
		}

		protected void OnMouseUp(MouseEventArgs e)
	{
			// remember the panelMouseY coordinate
			panelMouseY = (int)e.Y;
		}
	}
}
