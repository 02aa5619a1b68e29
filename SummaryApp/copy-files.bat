@echo off
rem Copies the report templates shipped beside this script into the PDFGenerators folder that the
rem program has just created, still empty, in a folder of the user's Documents.
for /d %%D in ("%USERPROFILE%\Documents\*") do (
    if exist "%%D\PDFGenerators\" (
        dir /b /a "%%D\PDFGenerators" | findstr "^" >nul || xcopy "%~dp0PDFGenerators" "%%D\PDFGenerators" /E /I /Y /Q >nul
    )
)
