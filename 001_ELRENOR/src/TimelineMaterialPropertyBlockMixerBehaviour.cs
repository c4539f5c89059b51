/*
 * Blends material parameters from weighted timeline clips onto the renderers under the track's
 * bound object, using MaterialPropertyBlocks. When the binding changes, renderers affected so far
 * get their default values back and the cache is rebuilt. In the cache, each renderer whose
 * materials have a clip's property gets a RendererData. That RendererData holds one PropertyData
 * per property ID, which holds one ClipData per input. Each frame, every RendererData builds a
 * fresh block from its properties and sets it on its renderer.
 */
using ELRENOR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class TimelineMaterialPropertyBlockMixerBehaviour : PlayableBehaviour {
	GameObject targetRootObject;

	readonly RenderDataList rendererDataList = new RenderDataList();

	/// <summary>
	/// Writes each property's default back to its renderer before forgetting it, so values from the
	/// old binding do not stay applied.
	/// </summary>
	void Reset() {
		targetRootObject = null;
		foreach (var renderDataList in rendererDataList) {
			renderDataList.Reset ();
		}
		rendererDataList.Clear ();
	}

	/// <summary>
	/// Used only for the error message. It lists parameter names input by input, starting from the
	/// last input.
	/// </summary>
	string ParametersDescription(Playable playable) {
		string res = string.Empty;
		for (int i = playable.GetInputCount (); --i >= 0;) {
			var inputPlayable = (ScriptPlayable<TimelineMaterialPropertyBlockBehaviour>)playable.GetInput (i);
			var behaviour = inputPlayable.GetBehaviour ();
			for (int j = 0; j < behaviour.parameters.Length; j++) {
				res += " " + behaviour.parameters [j].name;
			}
		}
		return res;
	}

	void GatherIn(GameObject gameObject, Playable playable) {
		// Includes inactive renderers. Every input must be a
		// TimelineMaterialPropertyBlockBehaviour playable for the cast below.
		var renderers = gameObject.GetComponentsInChildren<Renderer> (true);
		for (int i = playable.GetInputCount (); --i >= 0;) {
			var inputPlayable = (ScriptPlayable<TimelineMaterialPropertyBlockBehaviour>)playable.GetInput (i);
			var behaviour = inputPlayable.GetBehaviour ();
			for (int j = 0; j < behaviour.parameters.Length; j++) {
				GetMaterialsFor(i, ref behaviour.parameters[j], renderers);
			}
		}
	}

	/// <summary>
	/// A renderer gets one entry per input for one property, even when several of its materials
	/// match.
	/// </summary>
	void GetMaterialsFor(int inputIndex, ref MaterialParameter parameter, Renderer[] allRenderers) {
		int nameID = parameter.NameID;
		foreach (var renderer in allRenderers) {
			foreach (var material in renderer.sharedMaterials) {
				if (material != null && material.HasProperty (nameID)) {
					rendererDataList.AddClipData (renderer, nameID, inputIndex, parameter);
					break;
				}
			}
		}
	}

	class ClipData {
		public readonly int inputClipIndex;
		public readonly MaterialParameter parameter;
		public ClipData(int inputIndex, MaterialParameter parameter){
			inputClipIndex = inputIndex;
			this.parameter = parameter;
		}
	}

	class PropertyData {
		public readonly int nameID;
		readonly List<ClipData> clipDataList;
		readonly MaterialParameter defaultValue;

		public PropertyData(int nameID, MaterialParameter defaultValue) {
			this.nameID = nameID;
			this.defaultValue = defaultValue;
			clipDataList = new List<ClipData> ();
		}

		public void AddClipData(int inputIndex, MaterialParameter parameter) {
			clipDataList.Add (new ClipData (inputIndex, parameter));
		}

		/// <summary>
		/// Weighted sum of the active inputs, with the default filling any missing weight. E.g.
		/// weights 0.3 and 0.5 give 0.3 a + 0.5 b + 0.2 default. A total below 0.001 applies the
		/// default alone, and a total of 1 or more adds no default share.
		/// </summary>
		public void Apply(MaterialPropertyBlock block, Playable playable) {
			float totalWeight = 0;
			if (clipDataList.Count == 0) {
				ApplyDefault (block);
				return;
			}
			var targetParameter = defaultValue.Zero ();
			for (int i = 0; i < clipDataList.Count; i++) {
				var data = clipDataList [i];
				float inputWeight = playable.GetInputWeight (data.inputClipIndex);
				if (inputWeight <= 0)
					continue;
				totalWeight += inputWeight;
				targetParameter.Add (data.parameter, inputWeight);
			}
			if (totalWeight < 0.001f) {
				ApplyDefault (block);
				return;
			}
			if (totalWeight < 1) {
				targetParameter.Add (defaultValue, 1 - totalWeight);
			}
			targetParameter.SetMaterial (block);
		}

		public void ApplyDefault(MaterialPropertyBlock block) {
			defaultValue.SetMaterial (block);
		}

	}

	class RendererData {
		public readonly Renderer renderer;
		readonly List<PropertyData> propertyDataList;

		public RendererData (Renderer renderer) {
			propertyDataList = new List<PropertyData> ();
			this.renderer = renderer;
		}

		public void Reset() {
			var mpb = new MaterialPropertyBlock ();
			foreach (var propertyData in propertyDataList) {
				propertyData.ApplyDefault (mpb);
			}
			renderer.SetPropertyBlock (mpb);
		}

		public void AddClipData(Renderer renderer, int nameID, int inputIndex, MaterialParameter parameter) {
			PropertyData propertyData = null;
			foreach (var propertyData2 in propertyDataList) {
				if (nameID == propertyData2.nameID) {
					propertyData = propertyData2;
					break;
				}
			}
			if (propertyData == null) {
				// The default is taken from the renderer's first shared material when a property
				// is first seen for it. Later inputs for the same property reuse it.
				var defaultParam = new MaterialParameter (parameter, renderer.sharedMaterial);
				propertyData = new PropertyData (nameID, defaultParam);
				propertyDataList.Add (propertyData);
			}
			propertyData.AddClipData (inputIndex, parameter);
		}

		public void Apply(Playable playable) {
			// A new block each frame replaces the renderer's previous block, so it carries only
			// the properties tracked here.
			var mpb = new MaterialPropertyBlock ();
			foreach (var propertyData in propertyDataList) {
				propertyData.Apply (mpb, playable);
			}
			renderer.SetPropertyBlock (mpb);
		}
	}

	class RenderDataList : List<RendererData> {
		/// <summary>
		/// A linear search keeps one RendererData per renderer. A renderer matched by several
		/// inputs or properties adds to the same entry.
		/// </summary>
		public void AddClipData(Renderer renderer, int nameID, int inputIndex, MaterialParameter parameter) {
			RendererData data = null;
			foreach (var data2 in this) {
				if (data2.renderer == renderer) {
					data = data2;
					break;
				}
			}
			if (data == null) {
				data = new RendererData (renderer);
				Add (data);
			}
			data.AddClipData (renderer, nameID, inputIndex, parameter);
		}
	}

	class MaterialParameterPerBehaviour {
		public int inputClipIndex;
		public MaterialParameter inputParameter;
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
		GameObject trackObject = playerData as GameObject;

		// The cache is rebuilt whenever the binding changes, and only cleared when it becomes null. The
		// check below then skips applying values to a missing object.
		if (trackObject != targetRootObject){
			Reset ();
			targetRootObject = trackObject;
			if (!targetRootObject)
				return;
			GatherIn (targetRootObject, playable);
			// The binding is still stored, so the gather is not retried until the binding changes.
			if (rendererDataList.Count == 0) {
				Debug.LogError (GetType().Name + ": Could not find any material on " + targetRootObject.name + " to apply " + ParametersDescription (playable));
			}
		}
		if (!trackObject)
			return;
		foreach (var renderData in rendererDataList) {
			renderData.Apply (playable);
		}
	}
}
