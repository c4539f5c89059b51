using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;

/// <summary>
/// Non-serialized data and mixing logic for a material parameters timeline modifier
/// </summary>
public class TimelineMaterialParametersMixerBehaviour : PlayableBehaviour
{
	//handling per-material data
	private class MaterialParameterPerBehaviour
	{
		/// <summary>
		/// Index of the mixer input whose weight scales inputParameter.
		/// </summary>
		public int inputClipIndex;
		public MaterialParameter inputParameter;
	}

	/// <summary>
	/// Holds the blend state for one material and one property. Default stores the material's value
	/// as it was when this data was built.
	/// </summary>
	private class MaterialData
	{
		public readonly Material material;
		private readonly MaterialParameter Default;
		private readonly List<MaterialParameterPerBehaviour> parametersPerBehaviour;

		public MaterialData (Material mat, MaterialParameter parameter)
		{
			material = mat;
			Default = new MaterialParameter (parameter, mat);
			parametersPerBehaviour = new List<MaterialParameterPerBehaviour> ();
		}

		public void Add (MaterialParameterPerBehaviour mp)
		{
			parametersPerBehaviour.Add (mp);
		}

		public void ApplyDefault ()
		{
			Default.SetMaterial (material);
		}

		/// <summary>
		/// Takes the weighted sum of the active inputs. Any weight still missing from a total of 1
		/// is filled with the default. Example: one input at 0.25 gives 0.25*clip + 0.75*default.
		/// </summary>
		public void Apply (Playable playable)
		{
			float inputWeightsSum = 0f;

			if (parametersPerBehaviour.Count == 0)
			{
				ApplyDefault ();
				return;
			}
			// since there can be several applications of the same parameter, need zero base(implied default)
			MaterialParameter output = Default.Zero ();
			for (int i = 0; i < parametersPerBehaviour.Count; i++)
			{
				MaterialParameterPerBehaviour parameterPerbehaviour = parametersPerBehaviour[i];

				float weight = playable.GetInputWeight (parameterPerbehaviour.inputClipIndex);
				if (weight <= 0f)
					continue;

				inputWeightsSum += weight;
				output.Add (parameterPerbehaviour.inputParameter, weight);
			}

			// With no input carrying weight, the default is restored so no value is left over from
			// a blend.
			if (System.Math.Abs (inputWeightsSum) < 0.001f)
			{
				ApplyDefault ();
				return;
			}

			if (inputWeightsSum < 1f)
				output.Add (Default, 1f - inputWeightsSum);				//reset parameter to implied default value

			output.SetMaterial (material);
		}
	}

	//Dictionary to hold all the material data
	//PropertyId -> List of material properties
	readonly Dictionary<int, List<MaterialData>> toApply = new Dictionary<int, List<MaterialData>> ();

	//current gameObject target
	private GameObject targetRootObject;
	private List<MaterialData> materialsToSet = new List<MaterialData> ();

	/// <summary>
	/// Puts every gathered material back to its default before the target changes.
	/// </summary>
	private void Reset ()
	{
		foreach (var mdp in toApply)
		{
			List<MaterialData> dataElementsList = mdp.Value;
			for (int i = dataElementsList.Count - 1; i >= 0; i--)
			{
				MaterialData materialData = dataElementsList[i];
				materialData.ApplyDefault ();
			}
		}
		targetRootObject = null;
		materialsToSet.Clear ();
	}
	//look for my material
	void GatherMaterialsfor (GameObject root, Playable playable)
	{
		// Copies every shared material into new instances so shared assets are never changed.
		// Inactive children are included as well.
		Renderer[] renderers = root.GetComponentsInChildren<Renderer> (true);
		List<Material> mats = new List<Material> ();
		for (int i = 0; i < renderers.Length; i++)
		{
			Renderer rend = renderers[i];
			Material[] newMats = new Material[rend.sharedMaterials.Length];
			int index = newMats.Length;
			// Walks the slots in reverse; each slot still keeps its own index.
			while (--index >= 0)
			{

				if (rend.sharedMaterials[index] == null)
					continue;
				Material mat = new Material (rend.sharedMaterials[index]);
				newMats[index] = mat;
				mats.Add (mat);
			}
			rend.materials = newMats;
		}
		// toApply is rebuilt from the new copies only.
		toApply.Clear ();
		foreach (var mat in mats)
		{
			GatherDataForMaterial (playable, mat);
		}
		targetRootObject = root;
	}

	void GatherDataForMaterial (Playable playable, Material material)
	{
		// Every input is assumed to be a TimelineMaterialParametersBehaviour playable, and the
		// cast relies on that.
		for (int inputIndex = playable.GetInputCount () - 1; inputIndex >= 0; inputIndex--)
		{

			var tp = (ScriptPlayable<TimelineMaterialParametersBehaviour>)playable.GetInput (inputIndex);
			var parametersBehaviour = tp.GetBehaviour ();
			for (int index = 0; index < parametersBehaviour.parameters.Length; index++)
			{
				GatherDataForMaterialAndParameter (material, ref parametersBehaviour.parameters[index], inputIndex);
			}
		}
	}

	void GatherDataForMaterialAndParameter (Material material, ref MaterialParameter inputParameter, int inputIndex)
	{
		int id = inputParameter.NameID; //shader IDs are unique, name is a leftover
		if (!material.HasProperty (id))
			return;

		List<MaterialData> parameters;

		if (!toApply.TryGetValue (id, out parameters))
		{
			parameters = new List<MaterialData> ();
			toApply.Add (id, parameters);
		}
		// One MaterialData per material and property. Several clips that touch the same property
		// are added to the same entry.
		MaterialData data = parameters.Find (t => t.material == material);
		if (data == null)
		{
			data = new MaterialData (material, inputParameter);
			parameters.Add (data);
		}

		data.Add (new MaterialParameterPerBehaviour () { inputClipIndex = inputIndex, inputParameter = inputParameter });
	}

	// Called every frame that the timeline is active
	public override void ProcessFrame (Playable playable, FrameData info, object playerData)
	{
        // find target
		GameObject trackBinding = playerData as GameObject;
		// Whenever the binding changes, including to null, the old materials are reset and the
		// data is gathered again for a non-null binding.
		if (trackBinding != targetRootObject)
		{
			Reset ();
			targetRootObject = trackBinding;
			if (trackBinding)
				GatherMaterialsfor (targetRootObject, playable);
		}
		// A null binding stops here, once Reset has already run.
		if (!trackBinding)
			return;

        // Apply data to the target
		foreach (var dictEntry in toApply)
		{
			foreach (MaterialData matData in dictEntry.Value)
				matData.Apply (playable);
		}
	}
}
