/*
 * Stand-in for Windows' shlwapi.dll on Mono: only PathCompactPathEx, which
 * ZENVAREL.Persistence.RecentFile.GetDisplayName calls to shorten a path for a menu.
 * Built as libshlwapi.so by ZENVAREL.csproj; Mono finds it for "shlwapi.dll".
 *
 * cchMax counts the terminating NUL. A path that fits is copied whole; a longer one keeps
 * its start and its file name, with "..." in place of the middle; a file name that is
 * itself too long keeps its start followed by "...".
 * Mono hands the path over as UTF-8: lengths count bytes, and no cut falls inside a character.
 */
#include <string.h>

/* Backs nLength off to the start of the UTF-8 character it would cut, if any. */
static size_t CharacterBoundary(const char *psz, size_t nLength)
{
	while (nLength > 0 && ((unsigned char)psz[nLength] & 0xC0) == 0x80)
		--nLength;
	return nLength;
}

int PathCompactPathEx(char *pszOut, const char *pszPath, unsigned int cchMax, unsigned int dwFlags)
{
	size_t nMax, nLength, nName;
	const char *pszName;

	(void)dwFlags;
	if (pszOut == NULL || pszPath == NULL || cchMax == 0)
		return 0;

	nMax = cchMax - 1;
	nLength = strlen(pszPath);
	if (nLength <= nMax)
	{
		memcpy(pszOut, pszPath, nLength + 1);
		return 1;
	}

	pszName = pszPath + nLength;
	while (pszName > pszPath && pszName[-1] != '\\' && pszName[-1] != '/')
		--pszName;
	if (pszName > pszPath)
		--pszName; /* the separator stays with the file name */
	nName = strlen(pszName);

	if (nName + 3 <= nMax)
	{
		size_t nKeep = CharacterBoundary(pszPath, nMax - 3 - nName);
		memcpy(pszOut, pszPath, nKeep);
		memcpy(pszOut + nKeep, "...", 3);
		memcpy(pszOut + nKeep + 3, pszName, nName + 1);
	}
	else if (nMax >= 3)
	{
		size_t nKeep = CharacterBoundary(pszName, nMax - 3);
		memcpy(pszOut, pszName, nKeep);
		memcpy(pszOut + nKeep, "...", 4);
	}
	else
	{
		memcpy(pszOut, "...", nMax);
		pszOut[nMax] = '\0';
	}
	return 1;
}
