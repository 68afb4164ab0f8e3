/// <summary>
/// Parameterless void delegate, the type through which EcrMessage raises InvalidInputData.
/// </summary>
public delegate void VoidFuncDelegate();
