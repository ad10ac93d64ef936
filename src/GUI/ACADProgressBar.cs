/*
 * Wraps AutoCAD's ProgressMeter behind IProgressBar: Start creates or reuses the meter, sets its
 * limit and shows the message, Progress advances it, and Stop closes and drops it, after which
 * Progress calls do nothing until the next Start.
 */
using Autodesk.AutoCAD.Runtime;
using Ath_CSharp.Interfaces;
using System;
using System.Windows.Forms;

namespace RalvoNor.GUI
{
	internal class ACADProgressBar : IProgressBar
	{
		private ProgressMeter _progressMeter;

		public ACADProgressBar()
		{
		}

		public void Start(string displayMessage, Int32 steps)
		{
			if (_progressMeter == null)
			{
				_progressMeter = new ProgressMeter();
			}
			_progressMeter.SetLimit(steps);
			_progressMeter.Start(displayMessage);
			// Lets Windows messages run so the meter repaints during long work.
			Application.DoEvents();
		}

		public void Stop()
		{
			if (_progressMeter == null)
			{
				return;
			}
			_progressMeter.Stop();
			_progressMeter = null;
		}

		public void Progress(UInt32 steps)
		{
			if (_progressMeter == null)
			{
				return;
			}
			for (UInt32 index = 0; index < steps; ++index)
			{
				_progressMeter.MeterProgress();
			}
			Application.DoEvents();
		}

		public void Progress()
		{
			if (_progressMeter == null)
			{
				return;
			}
			_progressMeter.MeterProgress();
			Application.DoEvents();
		}
	}
}
