<html><body>
<div id="matchs">
<span class="heure">20:00</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_football.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="Liga"><a class="renc">Real - Barca</a></span></div>
<span class="ligne">1 - 0</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">1.30</a></span>
<span class="cn">5.00</span>
<span class="c2">9.00</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16x1.gif.pagespeed.ic.h98fKebbXq.png"/></span>
</div>
<span class="sport">football</span><span class="fdj">9201</span>
<span class="heure">20:45</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_football.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="Serie A"><a class="renc">Milan - Chievo-Verona</a></span></div>
<span class="ligne">0 - 0</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">2.90</a></span>
<span class="cn">2.80</span>
<span class="c2">2.90</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16xn.gif.pagespeed.ic.5v3HnS7yBH.png"/></span>
</div>
<span class="sport">football</span><span class="fdj">9202</span>
<span class="heure">18:00</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_basketball.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="NBA"><a class="renc">Lakers - Celtics</a></span></div>
<span class="ligne">54 - 50</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">1.50</a></span>
<span class="cn">-</span>
<span class="c2">2.60</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16x1.gif.pagespeed.ic.h98fKebbXq.png"/></span>
</div>
<span class="sport">basketball</span><span class="fdj">9203</span>
</div>
</body></html>
