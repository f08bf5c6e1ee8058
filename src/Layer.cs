/*
 * Scene layer component that wraps an NGUI widget, caches its animator and widget, and spreads a
 * base depth over every widget beneath it. Layers share a string group, and the ordering methods
 * fetch the group's layers from LayerManager, sort them by depth and pass depths around so this
 * layer rises, sinks or takes a chosen slot. It also reparents, detaches and destroys children
 * while keeping their local transform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace ScenarioEngine
{
    public class Layer : BaseComponent
    {
        private Setting.LayerType _type;
        protected	LayerAnimator	_animator = null;
		protected	UIWidget		_widget = null;
				/// <summary>
				/// Base depth last given to SetDepth; it is stored even when no widget is cached,
				/// and UpdateDepth reapplies it.
				/// </summary>
				protected	int				_depth = 0;
		
		public
		Layer()
		{
		}
		
        public void SetLayerType(Setting.LayerType type)
        {
            _type = type;
        }

        public Setting.LayerType GetLayerType()
        {
            return _type;
        }

        /// <summary>
        /// Key passed to LayerManager.GetLayersInGroup by the ordering methods; only layers sharing
        /// it are reordered together.
        /// </summary>
        public string Group { get; protected set; }

        public void SetGroup(string group)
        {
            Group = group;
        }

		public
		LayerAnimator
		animator {
			get {
				if (_animator == null) {
					_animator = this.getComponent<LayerAnimator>();
				}
				return _animator;
			}
		}
		
		public
		UIWidget
		widget {
			get {
				if (_widget == null) {
					_widget = this.getComponent<UIWidget>();
				}
				return _widget;
			}
		}
				
				public
				virtual
				float
				alpha {
					set {
						widget.alpha = value;
					}
					
					get {
						return widget.alpha;
					}
				}
		
						public
						virtual
						int
						depth {
							set {
								SetDepth(value);
							}
							
							get {
								return _depth;
							}
						}
                        /// <summary>
                        /// Reapplies the stored depth, for example after new child widgets were
                        /// added, so they get consecutive depths too.
                        /// </summary>
                        public void UpdateDepth()
                        {
                            SetDepth(_depth);
                        }
						public
						virtual
						void
						SetDepth(int depth)
						{
							_depth = depth;
							
							if (_widget != null) {
								_widget.depth = depth;
							}
							
							// GetComponentsInChildren returns this object's own widget first, so it
							// keeps depth.
							UIWidget[] 	widgets = GetComponentsInChildren<UIWidget>();
							if (widgets == null) {
								return;
							}
							if (widgets.Length == 0) {
								return;
							}
								
							// Each widget gets depth plus its position in the array: a base of 100
							// over three widgets yields 100, 101 and 102.
							int i = 0;
	        				foreach (var widget in widgets) {
	        					widget.depth = depth + i;
								i++;
	        				}			
						}
						
						public
						virtual
						int
						GetDepthRange()
						{
							// Depth slots the layer claims, used by SetDepthSort to space layers
							// apart.
							UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
							if (widgets == null) {
								return 1;	
							}
							return 1 + widgets.Length;
						}
						
						public
						virtual
						bool
						IsShow()
						{
							// A fully transparent layer counts as hidden regardless of its
							// children.
							if ( alpha == 0 )
							{
								return false;
							}

							bool bLoaded = false;
							
							// With no children the result stays false; otherwise the layer shows
							// only if some widget with nonzero alpha is a UITexture that has a
							// texture assigned.
							if ( trans.childCount > 0 )
							{
				        		UIWidget[]	widgets = GetComponentsInChildren<UIWidget>();
				        		if (widgets != null && widgets.Length > 0)
								{
					        		foreach (var widget in widgets) {
										if ( widget.alpha == 0 )
										{
											continue;
										}
										
										UITexture 	t = widget as UITexture;
										
										if ( t != null && t.mainTexture != null )
										{
											bLoaded = true;
											break ;
										}
					        		}
									
								}
							}

							return bLoaded;
						}
						
		public
		void
		AddChild( GameObject child )
		{
			// Setting transform.parent keeps the world pose and rewrites local values, so local
			// position, rotation and scale are saved and restored.
			Transform t = child.transform;
			Vector3 lpos = t.localPosition;
			Quaternion lrot = t.localRotation;
			Vector3 lscale = t.localScale;
			
            ObnedorTools.ChangeLayer(child, this.gameObject.layer );
			child.transform.parent = this.transform;
			t.localPosition = lpos;
			t.localRotation = lrot;
			t.localScale = lscale;
			
			// Each widget on the child and below is told its parent changed; the child's own
			// widgets appear in both arrays, so they are notified twice.
			var ws = child.GetComponents<UIWidget>();
			if (ws != null && ws.Length > 0) {
				foreach (var w in ws) {
					w.ParentHasChanged();				
				}
			}
			ws = child.GetComponentsInChildren<UIWidget>();
			if (ws != null && ws.Length > 0) {
				foreach (var w in ws) {
					w.ParentHasChanged();				
				}			
			}
		}
		
		public
		Layer
		GetChild(int index)
		{
			return trans.GetChild(index).GetComponent<Layer>();
		}
		
		public
		virtual
		List<Layer>
		GetChildren()
		{
			List<Layer> list = new List<Layer>();
			
			for (int i = 0; i < this.transform.childCount; ++i) {
				Layer l = this.transform.GetChild(i).GetComponent<Layer>();
				if (l != null) {
					list.Add(l);
				}
			}		
			
			return list;
		}
		
						public
						virtual
						void
						AddChild( Layer child )
						{
							AddChild(child.gameObject);
						}
		
						public
						virtual
						void
						RemoveChild( GameObject child )
						{
							GameObject.Destroy(child);
						}

						public
						virtual
						void
						RemoveChild( Layer child )
						{
							RemoveChild(child.gameObject);
						}
						
						public
						virtual
						void
						DetachChild( GameObject child )
						{
							child.transform.parent = null;
						}

						public
						virtual
						void
						DetachChild( Layer child )
						{
							DetachChild(child.gameObject);
						}
						
						public
						virtual
						void
						RemoveAllChildren()
						{
							// Forward iteration works because Destroy is deferred and childCount
							// does not drop while the loop runs.
							for (int i = 0; i < this.transform.childCount; ++i) {
								GameObject.Destroy(this.transform.GetChild(i).gameObject);
							}
						}
						
						public
						virtual
						void
						DetachAllChildren(bool isDetach)
						{
							// Walks backwards, since reparenting removes the child at once;
							// isDetach is not read.
							for (int i = this.transform.childCount - 1; i >= 0; --i) {
								this.transform.GetChild(i).parent = null;
							}
						}
		
		public
		void
		SetForeground()
		{
			// Trace with ascending order this=10, B=20, C=30: B takes 10, C takes 20, and this
			// ends at 30, the top; groups of one layer are left alone.
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1) {
				return ;
			}
			
			layers.Sort((A, B) => { return A.depth - B.depth;});
			_SetForeground(layers);
		}
		
		public
		void
		SetBackmost()
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1) {
				return ;
			}
			
			// Descending order makes _SetForeground hand this layer the lowest depth in the group
			// instead.
			layers.Sort((A, B) => { return B.depth - A.depth;});
			_SetForeground(layers);
		}
		
		protected
		void
		_SetForeground(List<Layer> list)
		{
			// Each layer after this one in the sorted list takes the depth of the one before it,
			// and this layer takes the last freed depth; the depth setter runs SetDepth, so child
			// widgets follow.
			var enable = false;
			var source = this._depth;
			
			foreach (var layer in list) {
				if (enable == false) {
					if (layer.Equals(this)) {
						enable = true;	
					}
				} else {
					var depth = layer.depth;
					layer.depth = source;
					source = depth;
				}
			}
			
			this.SetDepth(source);
		}
		
		public
		void
		SetFront()
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1) {
				return ;
			}
			
			layers.Sort((A, B) => { return A.depth - B.depth;});
			_SetFromt(layers);
		}
		
		public
		void
		SetRear()
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if (layers.Count <= 1) {
				return ;
			}
			
			layers.Sort((A, B) => { return B.depth - A.depth;});
			_SetFromt(layers);
		}
		
		protected
		void
		_SetFromt(List<Layer> list)
		{
			// Unlike _SetForeground, only the next layer in the sorted list swaps depth with this
			// one, moving it a single step.
			var enable = false;
			var source = this._depth;
			
			foreach (var layer in list) {
				if (enable == false) {
					if (layer.Equals(this)) {
						enable = true;	
					}
				} else {
					var depth = layer.depth;
					layer.depth = source;
					source = depth;
					break;
				}
			}

			this.SetDepth(source);
		}
		
		public
		virtual
		void
		SetDepthSort(int order, int padding=10)
		{
			var layers = LayerManager.GetLayersInGroup(this.Group);
			if ( layers.Count <= 1 )
			{
				return ;
			}
			
			// Iterates over a copy because layers is modified inside the loop; hidden
			// CombinationLayers take no slot.
			foreach ( var layer in layers.ToArray() )
			{
				var x = layer as CombinationLayer;
				if ( x != null && x.IsShow() == false )
				{
					layers.Remove(layer);
				}			
			}
			
			if ( layers.Count <= 1 ) 
			{
				return ;
			}
			
			layers.Sort((A, B) => { return A.depth - B.depth;});
			var depth = layers[0].depth;
			
			// order is clamped to 0 through Count - 1.
			if ( order <= 0 )
			{
				order = 0;
			}

			if (order >= layers.Count)
			{
				order = layers.Count - 1;
			}
			
			layers.Remove(this);
			layers.Insert(order, this);
			// Depths restart from the group's lowest and grow by each layer's GetDepthRange plus
			// padding: starting at 100 with ranges of 3 and padding 10 gives 100, 113 and 126.
			foreach (var l in layers)
			{
				l.depth = depth;
				depth += l.GetDepthRange();
				depth += padding;
			}
		}
		
		public
		Layer
		GetParentLayer()
		{
			return this.gameObject.transform.parent.gameObject.GetComponent<Layer>();
		}
		
		public static void Destroy(Layer layer) {
			GameObject.Destroy(layer.gameObject);
		}
        
        public static T CreateLayer<T>(string name) where T : Layer
        {
            var gobj = new GameObject(name);

            return gobj.AddComponent<T>();
        }
        public static T CreateLayer<T>() where T : Layer
        {
            return CreateLayer<T>("Layer");
        }
    }

}
