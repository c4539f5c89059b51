/*
 * Loads the ApplicationParameters asset from Resources on first access and caches it. A failed
 * load leaves the cache null, so the load is tried again on the next access.
 */
using UnityEngine;
using ELRENOR;

public class ApplicationParametersManager : ELRENORMono {
	static ApplicationParameters _parameters;
	public static ApplicationParameters Parameters { 
		get
		{
			return _parameters ?? (_parameters = Resources.Load("Parameters/ApplicationParameters") as ApplicationParameters);
		}
	}
}
