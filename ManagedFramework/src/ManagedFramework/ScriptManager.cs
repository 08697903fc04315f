using System;
using CSharpFramework.BaseTypes;

namespace ManagedFramework
{
	public class ScriptManager
	{
        /// <summary>
        /// Pseudo-indices from the Lua 5.1 API: the registry and the globals table.
        /// </summary>
        private const int LUA_REGISTRYINDEX = -10000;
        private const int LUA_GLOBALSINDEX = -10002;
        /// <summary>
        /// Lua type tags as returned by lua_type.
        /// </summary>
        private const int LUA_TSTRING = 4;
        private const int LUA_TTABLE = 5;
        private const int LUA_TFUNCTION = 6;

        /// <summary>
        /// Returns the global Lua symbol table
        /// </summary>
        /// <returns>Lua symbol table</returns>
        public unsafe static SymbolCollection GetGlobalSymbols()
        {
            SymbolCollection globSym = new SymbolCollection();
            // populate
            IVScriptManager* vManager = ManagedWrapper.VScriptManager.Instance;
            lua_State* L = vManager->MainState;

            // push nil as first key for Lua table iteration
            Fn.lua_pushnil(L);
            // lua_next pops the previous key and pushes the next key and value, with the key at -2
            // and the value at -1, until it returns 0 at the end of the table.
            while (Fn.lua_next(L, LUA_GLOBALSINDEX) != 0)
            {
                // Only keys that are really strings are read: lua_tolstring would turn a numeric
                // key in place into a string, which breaks lua_next, so those are skipped.
                if (Fn.lua_type(L, -2) == LUA_TSTRING)            // string value at stack pos=key
                {
                    SymbolType type;
                    string sSymbol = new string((sbyte*)Fn.lua_tolstring(L, -2, 0));

                    if (Fn.lua_type(L, -1) == LUA_TTABLE)
                        type = SymbolType.Table;
                    else if (Fn.lua_type(L, -1) == LUA_TFUNCTION)
                        type = SymbolType.Function;
                    else if (Fn.lua_type(L, -1) == LUA_TSTRING)
                        type = SymbolType.String;
                    else
                        type = SymbolType.Number;

                    SymbolInfo symInfo = new SymbolInfo(sSymbol, type);
                    globSym.Add(symInfo);
                }
                // Pops the value and keeps the key on the stack so lua_next can continue from it.
                Fn.lua_settop(L, -2);
            }

            // An empty result is reported as null, not as an empty collection.
            if (globSym.Count > 0)
                return globSym;

            return null;
        }

        public unsafe static SymbolCollection GetFunctionsFromMetaTables()
        {
            SymbolCollection res = new SymbolCollection();

            IVScriptManager* vManager = ManagedWrapper.VScriptManager.Instance;
            lua_State* L = vManager->MainState;
            
            // push nil as first key for Lua table iteration
            Fn.lua_pushnil(L);
            // The registry's string-keyed tables are treated as class metatables, and their
            // string-keyed function entries are gathered; numeric keys are skipped.
            while (Fn.lua_next(L, LUA_REGISTRYINDEX) != 0)
            {
                if (Fn.lua_type(L, -2) == LUA_TSTRING && Fn.lua_type(L, -1) == LUA_TTABLE) // first level in the registry
                {
                    // push nil as first key for Lua table iteration
                    Fn.lua_pushnil(L);
                    // The inner table is now at -2, under the nil key just pushed.
                    while (Fn.lua_next(L, -2) != 0)
                    {
                        // Only function values pass this check, so the Table and other branches
                        // below never match here.
                        if (Fn.lua_type(L, -2) == LUA_TSTRING && Fn.lua_type(L, -1) == LUA_TFUNCTION) // second level Table is the actual class
                        {
                            // Names starting with "__" are metamethods and are skipped. The second
                            // character is only read when the first is '_', which stays within a
                            // one-character name's terminator.
                            byte* cFunctionName = Fn.lua_tolstring(L, -2, 0);
                            // find all functions that do not start with "__" (meta)
                            if ((*cFunctionName) != (byte)'_' || (*(cFunctionName + 1)) != (byte)'_')
                            {
                                // found one
                                // populate
                                string sSymbol = new string((sbyte*)cFunctionName);

                                SymbolType type;
                                if (Fn.lua_type(L, -1) == LUA_TTABLE)
                                    // this is an explicitly defined class, but VShapes dont return this for entities (thats why we have the TFUNCTION usertype)
                                    type = SymbolType.Table;
                                else if (Fn.lua_type(L, -1) == LUA_TFUNCTION)
                                    type = SymbolType.Function;
                                else if (Fn.lua_type(L, -1) == LUA_TSTRING)
                                    type = SymbolType.String;
                                else
                                    type = SymbolType.Number;

                                SymbolInfo symInfo = new SymbolInfo(sSymbol, type);
                                // The same method name can appear in several metatables, so
                                // duplicates are skipped.
                                if (!res.Contains(symInfo))
                                    res.Add(symInfo);
                            }
                        }
                        Fn.lua_settop(L, -2);
                    }
                }
                // Pops the outer value, which is the inner table, once its own iteration has ended
                // with only its key left above it.
                Fn.lua_settop(L, -2);
            }

            if (res.Count > 0)
                return res;

            return null;
        }

        /// <summary>
        /// Same mapping as the inline checks above: a string is shown as String, and any other
        /// type as Number.
        /// </summary>
        private unsafe static SymbolType GetSymbolTypeForValue(lua_State* L, int index)
        {
            if (Fn.lua_type(L, index) == LUA_TTABLE)
                // this is an explicitly defined class, but VShapes dont return this for entities (thats why we have the TFUNCTION usertype)
                return SymbolType.Table;
            else if (Fn.lua_type(L, index) == LUA_TFUNCTION)
                return SymbolType.Function;
            else if (Fn.lua_type(L, index) == LUA_TSTRING)
                return SymbolType.String;
            else
                return SymbolType.Number;
        }
    }
}
