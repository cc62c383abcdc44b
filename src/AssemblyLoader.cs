using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using C1.Reflection;

/// <summary>
/// Encapsulates all the information of an assembly so functionality can be called dynamically.
/// </summary>
/// <seealso cref="TypeIndex"/>.
internal class AssemblyLoader
{
    private Assembly _assembly;
    private System.Collections.Generic.Dictionary<string, Type> _types;

    /// <summary>
    /// Creates new instance.
    /// </summary>
    public AssemblyLoader()
    {
        // Creates a new AssemblyLoader instance.
        _assembly = null;
        _types = new System.Collections.Generic.Dictionary<string, Type>();
    }

    /// <summary>
    /// Creates new instance and loads a assembly.
    /// </summary>
    /// <param name="assembly">Assembly name.</param>
    public AssemblyLoader(
        string assembly)
    {
        // Creates a new AssemblyLoader instance and loads an assembly.
        LoadAssembly(assembly);
        _types = new System.Collections.Generic.Dictionary<string, Type>();
    }

    /// <summary>
    /// Creates new instance and matches specified assembly with current assmbly version.
    /// </summary>
    /// <param name="assembly">Assemmbly to set,</param>
    /// <param name="compareAsm">Assemmbly to match version with.</param>
    public AssemblyLoader(
        string assembly,
        Assembly compareAsm)
        : this(assembly, compareAsm.GetName().Name)
    {
    }

    /// <summary>
    /// Creates new instance and matches specified assembly with current assmbly version.
    /// </summary>
    /// <param name="assembly">Assemmbly to set,</param>
    /// <param name="compareAsmName">Assemmbly to match version with.</param>
    public AssemblyLoader(
        string assembly,
        string compareAsmName)
    {
        // Creates a new AssemblyLoader instance and loads an assembly.
        Regex reg = new Regex("\\.[0-9][0-9\\.]*");
        string version = reg.Matches(compareAsmName).Cast<Match>().LastOrDefault()?.Value ?? string.Empty;
        LoadAssembly(assembly + version);
        _types = new System.Collections.Generic.Dictionary<string, Type>();
    }

    ///<summary>
    /// Gets assembly's full name.
    ///</summary>
    public String AssemblyName
    {
        get
        {
            return (_assembly == null ? null : _assembly.FullName);
        }
    }

    /// <summary>
    /// Gets the types object.
    /// </summary>
    public TypeIndex Types
    {
        get
        {
            return new TypeIndex(_types);
        }
    }

    /// <summary>
    /// Gets value indicating wether assembly is loaded. 
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            return _assembly != null;
        }
    }

    /// <summary>
    /// Create an instance of a registered type.
    /// </summary>
    /// <param name="type">type to create</param>
    /// <returns></returns>
    public object CreateInstanceOfType(Type type)
    {
        if (type != null)
        {
            try
            {
                object type_instance = Activator.CreateInstance(type);
                if (type_instance != null)
                    return type_instance;
            }
            catch (Exception exc)
            {
                throw new AssemblyLoadingException(string.Format("Unable to create instance of type: {0}", type.ToString()), this, exc);
            }
        }
        else
            throw new AssemblyLoadingException("Can not create instance of type null.", this);
        return null;
    }

    /// <summary>
    /// Creates an instance of a type registered.
    /// </summary>
    /// <param name="typeName">Type name to catch.</param>
    /// <returns>Object if found or null otherwise.</returns>
    /// <remarks>
    /// First, the type must be registered with the <see cref="RegisterType"/>,
    /// the type is created.
    /// </remarks>
    public object CreateInstanceByName(string typeName, object[] parameters = null)
    {
        if (RegisterType(typeName))
        {
            var type = Types[typeName];
            if (type != null)
            {
                try
                {
                    object instance = null;
                    if(parameters != null)
                    {
                        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance;
                        instance = Activator.CreateInstance(type, flags, null, parameters, null);
                    }
                    else
                    {
                        instance = Activator.CreateInstance(type);
                    }
                    if (instance != null)
                        return instance;
                }
                catch (Exception exc)
                {
                    throw new AssemblyLoadingException(string.Format("Unable to create instance of type: {0}", typeName), this, exc);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Loads an assemmbly.
    /// </summary>
    /// <param name="fileName">Assemmbly name.</param>
    public bool LoadAssembly(
      string fileName)
    {
        if (_assembly != null)
        {
            _assembly = null;
            _types.Clear();
        }
        try
        {
            _assembly = Assembly.Load(fileName);
        }
        catch (Exception e)
        {
            throw new AssemblyLoadingException(string.Format("Unable to load assembly: {0}", fileName), this, e);
        }
        return _assembly != null;
    }

    /// <summary>
    /// Registers type by name.
    /// </summary>
    /// <param name="typeName">Type name to get.</param>
    public bool RegisterType(
      string typeName)
    {
        if (_assembly != null)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                throw new AssemblyLoadingException("Can not create instance of type null.", this);
            }
            else
            {
                if (_types.ContainsKey(typeName))
                    return true;
                Type type = null;
                try
                {
                    type = _assembly.GetType(typeName);
                }
                catch (Exception e)
                {
                    throw new AssemblyLoadingException(string.Format("Unable to load type: {0}", typeName), this, e);
                }
                if (type != null)
                {
                    _types.Add(typeName, type);
                    return true;
                }
            }
        }
        else
        {
            throw new AssemblyLoadingException("Assembly is not loaded.", this);
        }
        return false;
    }
}
