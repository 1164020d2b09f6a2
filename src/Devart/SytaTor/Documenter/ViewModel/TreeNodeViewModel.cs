/*
 * Mirrors one node of a DevExpress TreeList. Name, image indices and checked state live here, and
 * the matching TreeListNode is attached later with SetNativeNode, which copies the cached values
 * onto it. The checked state is read from and written to the DocModel's Included flag. While
 * children load, BeginWaiting starts a timer that cycles frames of an animated loading image into
 * LoadingImage and refreshes the node. EndWaiting tears the timer down, and CancelWaiting
 * collapses the node again. Most members other than the index setters use the native node
 * directly, so SetNativeNode must come first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Timer = System.Windows.Forms.Timer;

namespace Devart.SytaTor.Documenter.ViewModel
{
	[System.Diagnostics.DebuggerDisplay("{Uid}")]
	public class TreeNodeViewModel : System.IDisposable
	{
		/// <summary>
		/// Steps through the frames of one multi-frame image and returns a copy of each selected
		/// frame. The shared source image stays at whichever frame was selected last.
		/// </summary>
		private class FrameCycler
		{
			private readonly Image _icon;
			private readonly System.Drawing.Imaging.FrameDimension _dimension;
			private readonly int _frameCount;
			private int _currentFrame = -1;

			public FrameCycler(Image icon)
			{
				_icon = icon;
				_dimension = new System.Drawing.Imaging.FrameDimension(_icon.FrameDimensionsList[0]);
				_frameCount = _icon.GetFrameCount(_dimension);
			}

			public Image SelectFrame(int frame)
			{
				_icon.SelectActiveFrame(_dimension, frame);
				return _icon.Clone() as Image;
			}

			/// <summary>
			/// Starts at -1, so the first call yields frame 0. With 4 frames the sequence is 0, 1,
			/// 2, 3, 0, and so on.
			/// </summary>
			public Image GetNextFrame()
			{
				_currentFrame++;
				if (_currentFrame >= _frameCount || _currentFrame < 1)
					_currentFrame = 0;
				return SelectFrame(_currentFrame);
			}
		}

		#region LoadingAnimator
		/// <summary>
		/// Each tick of a WinForms timer, which fires on the UI thread, pushes the next loading
		/// frame into the owner's LoadingImage.
		/// </summary>
		private class LoadingAnimator : System.IDisposable
		{
			private TreeNodeViewModel _viewModel;
			private FrameCycler _animatedIcon = new FrameCycler(Devart.SytaTor.UI.UiUtils.LoadingCircle);
			private Timer _animationTimer = new Timer();

			public LoadingAnimator(TreeNodeViewModel viewModel)
			{
				_animationTimer.Tick += OnTick;
				_viewModel = viewModel;
			}

			private void OnTick(object sender, System.EventArgs e)
			{
				_viewModel.LoadingImage = _animatedIcon.GetNextFrame();
			}

			/// <summary>
			/// Safe to call twice: the null check makes later calls do nothing.
			/// </summary>
			public void Dispose()
			{
				if (_animationTimer != null)
				{
					Stop();
					_animationTimer.Dispose();
					_animationTimer = null;
					_animatedIcon = null;
				}
			}

			public void Start()
			{
				// Stopping first makes Start restart the timer if it was already running.
				_animationTimer.Stop();
				_animationTimer.Start();
			}

			public void Stop()
			{
				_animationTimer.Stop();
			}
		}
		#endregion

		#region Properties

		#region public

		public string Name { get; private set; }

		public int ImageIndex
		{
			get { return _imageIndex; }
			// The value is cached even without a native node; SetNativeNode applies it later, and
			// the selected-image index is kept equal to it.
			set
			{
				_imageIndex = value;
				if (_nativeNode != null && _nativeNode.ImageIndex != _imageIndex)
					_nativeNode.ImageIndex = _nativeNode.SelectImageIndex = _imageIndex;
			}
		}

		public int StateImageIndex
		{
			get { return _stateImageIndex; }
			set
			{
				_stateImageIndex = value;
				if (_nativeNode != null && _nativeNode.StateImageIndex != _stateImageIndex)
					_nativeNode.StateImageIndex = _stateImageIndex;
			}
		}

		public Image LoadingImage
		{
			get { return _loadingImage; }
			// Setting a different image requires an attached native node, because the tree list is
			// asked to redraw it.
			set
			{
				if (_loadingImage != value)
				{
					_loadingImage = value;
					_nativeNode.TreeList.RefreshNode(_nativeNode);
				}
			}
		}

		public string Uid { get; private set; }

		public DocModel DocModel
		{
			get { return _docModel; }
			// Uid is recomputed from the model each time, so it always matches the current
			// DocModel.
			set
			{
				_docModel = value;
				Uid = UidHelper.CreateUid(_docModel);
			}
		}

		public CheckState CheckState
		{
			get { return _nativeNode.CheckState; }
		}

		public bool Checked
		{
			get { return DocModel.Included; }
			set { DocModel.Included = value; }
		}

		public bool AllowFilter
		{
			get { return _allowFilter; }
			set { _allowFilter = value; }
		}


		public TreeNodeViewModel Parent
		{
			get
			{
				if (_nativeNode == null)
					return null;

				var parentNode = _nativeNode.ParentNode;
				if (parentNode == null)
					return null;

				return parentNode.Tag as TreeNodeViewModel;
			}
		}

		/// <summary>
		/// Null means the node is a leaf; an empty list means it can have children that are not yet
		/// added.
		/// </summary>
		public List<TreeNodeViewModel> Nodes { get; private set; }

		public bool HasNodes
		{
			get { return Nodes != null && Nodes.Count > 0; }
		}

		public bool CanHaveNodes
		{
			get { return Nodes != null; }
		}

		#endregion

		#endregion

		#region private Fields

		private DocModel _docModel;
		private TreeListNode _nativeNode;
		private int _imageIndex;
		private int _stateImageIndex;
		private Image _loadingImage;
		private LoadingAnimator _waiting;
		private bool _allowFilter;
		#endregion

		#region Constructors

		public TreeNodeViewModel(string name, bool hasNodes)
		{
			AllowFilter = true;
			Name = name;
			if (hasNodes)
				Nodes = new List<TreeNodeViewModel>();

			// Both indices start at -1 until the caller assigns images.
			_imageIndex = _stateImageIndex = -1;
		}

		#endregion

		public void Dispose()
		{
			if (_waiting != null)
				_waiting.Stop();
			// Clearing the image touches the native node only when an image is still set.
			LoadingImage = null;
		}

		public void SetNativeNode(TreeListNode node)
		{
			_nativeNode = node;
			// Pushes the indices cached before the node existed and writes Name into column 0.
			_nativeNode.ImageIndex = _nativeNode.SelectImageIndex = ImageIndex;
			_nativeNode.StateImageIndex = StateImageIndex;
			_nativeNode.SetValue(0, Name);
		}

		public void BeginWaiting()
		{
			if(_waiting == null)
				_waiting = new LoadingAnimator(this);
			_waiting.Start();
		}

		/// <summary>
		/// Requires an earlier BeginWaiting, since the animator is disposed without a null check.
		/// </summary>
		public void EndWaiting()
		{
			_waiting.Dispose();
			_waiting = null;
			LoadingImage = null;
		}

		public void CancelWaiting()
		{
			// Restores the expand button for nodes that can have children and leaves the node
			// collapsed.
			if (CanHaveNodes)
				_nativeNode.HasChildren = true;
			_nativeNode.Expanded = false;
		}

		internal void ExpandNode()
		{
			_nativeNode.Expanded = true;
		}
	}
}
